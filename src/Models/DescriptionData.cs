using System;
using Architecture;
using Lean.Localization;
using UnityEngine;

namespace Models
{
    // How a player class presents itself: its name, description and portrait.
    [Serializable]
    public class DescriptionData
    {
        [SerializeField, LeanTranslationName] private string nameKey;
        [SerializeField, LeanTranslationName] private string descriptionKey;
        [SerializeField] private Sprite icon;

        /// <summary>
        /// Text is looked up on each read, not cached.
        /// </summary>
        public string Name => LocalizationManager.GetText(nameKey);
        public string Description => LocalizationManager.GetText(descriptionKey);
        public Sprite Icon => icon;
    }
}
