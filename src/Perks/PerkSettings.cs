/*
 * Adds localization keys for the name and description, plus an icon, to the base improvement
 * settings. Perk resolves these keys through the localization manager.
 */
using System;
using Lean.Localization;
using UnityEngine;

namespace Perks
{
    [Serializable]
    public class PerkSettings : Custom.ImprovementSettings
    {
        [LeanTranslationName]
        [SerializeField] public string NameKey;

        [LeanTranslationName]
        [SerializeField] public string DescriptionKey;

        [SerializeField] public Sprite Icon;
    }
}
