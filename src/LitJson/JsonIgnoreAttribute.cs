/*
 * Data-free marker for fields and properties; not sealed, so subclasses also match it.
 */
using System;


namespace LitJson
{
	[AttributeUsage (AttributeTargets.Field |
										AttributeTargets.Property)]
	public class JsonIgnoreAttribute : Attribute
	{
	}
}
