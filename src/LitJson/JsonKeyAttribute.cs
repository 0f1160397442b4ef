/*
 * Attribute for fields and properties that carries a single name, fixed when the attribute is
 * constructed.
 */
using System;


namespace LitJson
{
	[AttributeUsage (AttributeTargets.Field |
										AttributeTargets.Property)]
	public class JsonKeyAttribute : Attribute
	{
		public string Name
		{
			get;
			// The private setter means only the constructor assigns Name, so it cannot change
			// afterwards.
			private set;
		}
		public JsonKeyAttribute(string name)
		{
			Name = name;
		}
	}
}
