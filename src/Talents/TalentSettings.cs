/*
 * Shared talent settings with a linear price: GetPrice(2) with the defaults is 100 + 50 × 2 = 200.
 */
using UnityEngine;

namespace Talents
{
    using Custom;

    [System.Serializable]
    public class TalentSettings : ImprovementSettings
    {
        public Sprite Icon;
        
        [Lean.Localization.LeanTranslationName]
        public string LocalizatonKeyName;

        public int GetPrice(int level)
        {
            return InitialPrice + PricePerLevel * level;
        }

        /// <summary>
        /// -1 lifts the cap in Talent.Upgrade.
        /// </summary>
        public int MaxLevel = 5;
        public int InitialPrice = 100;
        public int PricePerLevel = 50;
    }
}
