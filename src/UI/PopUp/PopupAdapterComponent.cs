/*
 * Serializable popup settings for parent, position, pivot, arrow direction, header and body text,
 * and localization keys, plus the four arrow directions.
 */
using System;
using Lean.Localization;
using UnityEngine;
using UI;

namespace UI.PopUp
{
	[Serializable]
	public struct PopUpSettings {
		public Transform parent;
		public Vector2 position;
		public Vector2 pivotPosition;
		public PopupArrowDirection ArrowDirection;
		/// <summary>
		/// Hidden in the Inspector but still serialized, because the field is public.
		/// </summary>
		[HideInInspector] public string SettedHeaderText;
		[HideInInspector] public string SettedText;
		[LeanTranslationName] public string HeaderLocalizationKey;
		[LeanTranslationName] public string MainLocalizationKey;
	}

	public enum PopupArrowDirection
	{
		Top,
		Bottom,
		Left,
		Right
	}
}
