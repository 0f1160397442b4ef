/*
 * Abstract attribute for fields and properties; subclasses supply two-way conversion between
 * JsonData and member values.
 */
using System;


namespace LitJson
{
	[AttributeUsage (AttributeTargets.Field |
										AttributeTargets.Property)]
	public abstract class JsonConverterAttribute : Attribute
	{
		/// <summary>
		/// Receives the target type and the member's existing value, which an implementation may
		/// reuse or ignore.
		/// </summary>
		public abstract object ReadJsonData(JsonData data, Type objectType, object existingValue);
		public abstract JsonData WriteJsonData(object value);
	}
}
