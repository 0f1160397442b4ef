/*
 * Raises the player's CritMultiplier stat through a summed modifier. The modifier's value is the
 * coefficient derived from CritAttackPerformancePerLevel. It is updated on upgrade and right after
 * Apply adds the modifier, and Cancel deletes the same modifier. Its description text comes from a
 * localization key rather than the talent name.
 */
using System;
using Architecture;
using Lean.Localization;
using Models;

namespace Talents
{
    public class CritAttackPerformanceTalent : Talent<CritAttackPerformanceTalent.Settings, TalentData>
    {
        readonly ModifiableValueData PerformanceData;

        public CritAttackPerformanceTalent(Settings improvementSettings, TalentData improvementData) : base(improvementSettings, improvementData)
        {
            PerformanceData = new ModifiableValueData(GetType(), ModifiableValueData.ModifierType.Sum);
        }

        public override string GetDescription()
        {
            // The coefficient is shown as a percentage, so a coefficient of 0.1 displays as "10%".
            return $"{LocalizationManager.GetText(ImprovementSettings.DescriptionLocalizationKey)}: {ImprovementSavableData.GetCoefficient(ImprovementSettings.CritAttackPerformancePerLevel) * 100}%";
        }

        protected override void OnUpgrade()
        {
            UpdateModifier();
        }

        void UpdateModifier()
        {
            var performanceValue = ImprovementSavableData.GetCoefficient(ImprovementSettings.CritAttackPerformancePerLevel);
                
            PerformanceData.Value = performanceValue;
        }

        public override void Apply(PlayerStateBehaviour player)
        {
            base.Apply(player);
            // The raw coefficient is summed into CritMultiplier; the ×100 is only for display.
            player.StatsManagerPlayer.CritMultiplier.AddModifier(PerformanceData);
            UpdateModifier();
        }

        public override void Cancel()
        {
            base.Cancel();
            player.StatsManagerPlayer.CritMultiplier.DeleteModifier(PerformanceData);
        }

        [Serializable]
        public class Settings : TalentSettings
        {
            /// <summary>
            /// Marks the field as a Lean Localization translation name; the key is resolved through
            /// LocalizationManager.GetText.
            /// </summary>
            [LeanTranslationName]
            public string DescriptionLocalizationKey;
            public float CritAttackPerformancePerLevel = 0.1f;
        }
    }
}
