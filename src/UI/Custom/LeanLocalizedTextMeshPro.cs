/*
 * Writes the current Lean Localization translation into the TMP_Text on this object, and uses
 * FallbackText when the phrase has no string translation. If FallbackText is empty, Awake copies
 * the component's existing text into it, so the text set in the scene serves as the fallback.
 */
using Lean.Localization;
using TMPro;
using UnityEngine;

namespace UI.Custom
{
    [ExecuteInEditMode]
    [DisallowMultipleComponent]
    [RequireComponent(typeof(TMP_Text))]
    [HelpURL(LeanLocalization.HelpUrlPrefix + "LeanLocalizedTextMeshPro")]
    [AddComponentMenu(LeanLocalization.ComponentPathPrefix + "Localized TextMeshPro")]
    public class LeanLocalizedTextMeshPro : LeanLocalizedBehaviour
    {
        [Tooltip("If PhraseName couldn't be found, this text will be used.")]
        public string FallbackText;
        
        public override void UpdateTranslation(LeanTranslation translation)
        {
            var textMesh = GetComponent<TMP_Text>();

            // A null translation and non-string data both fall through to FallbackText.
            if (translation != null && translation.Data is string)
            {
                textMesh.text = LeanTranslation.FormatText((string)translation.Data, textMesh.text, this, gameObject);
            }
            else
            {
                textMesh.text = LeanTranslation.FormatText(FallbackText, textMesh.text, this, gameObject);
            }
        }

        protected virtual void Awake()
        {
            if (string.IsNullOrEmpty(FallbackText))
            {
                var textMesh = GetComponent<TMP_Text>();

                FallbackText = textMesh.text;
            }
        }
    }
}
