/*
 * Marker attribute for classes only; it carries no data, so only its presence counts.
 */
using System;


namespace LitJson
{
	[AttributeUsage (AttributeTargets.Class)]
	public sealed class InheritPropertiesAttribute : Attribute
	{
	}
}
