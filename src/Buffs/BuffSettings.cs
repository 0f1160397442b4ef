/*
 * Base settings for every buff, holding the localization key that GetBuffName looks up as the
 * description format string.
 */
using System;
using Custom;
using Lean.Localization;

namespace Buffs
{
    [Serializable]
    public class BuffSettings : ImprovementSettings
    {
        [LeanTranslationName]
        public string LocalizatonKeyName;
    }
}
