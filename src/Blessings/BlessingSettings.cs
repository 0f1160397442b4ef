/*
 * Inspector-editable blessing configuration: an icon plus localization keys for the name and
 * description. Blessing.GetBlessingName looks up the name key.
 */
using System;
using Custom;
using Lean.Localization;
using Sirenix.OdinInspector;
using UnityEngine;

namespace Blessings
{
    [Serializable]
    public class BlessingSettings : ImprovementSettings
    {
        public Sprite Icon;

        [LeanTranslationName] 
        public string LocalizatonKeyName;

        [LeanTranslationName]
        public string LocalizatonKeyDescription;
    }
}
