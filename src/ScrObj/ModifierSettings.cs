/*
 * Serializable modifier entry that pairs a slot key with a display name, a color and a
 * coefficient.
 */
using System;
using KeyStorages;
using Modifiers;
using UnityEngine;

namespace ScrObj
{
	[Serializable]
	public struct ModifierSettings
	{
		public ModifierSlotKeyStorage Key;
		public string Name;
		public Color color;
		public float Coefficient;
	}
}
