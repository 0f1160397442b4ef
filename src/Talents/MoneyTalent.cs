/*
 * Adds RewardMultiplierPerLevel times the talent level to the player's reward multiplier through a
 * Sum modifier added on Apply and removed on Cancel.
 */
using Architecture;
using Custom;
using Models;
using UniRx;
namespace Talents
{
    public class MoneyTalent : Talent<MoneyTalent.Settings, TalentData>
    {
        public MoneyTalent(Settings improvementSettings, TalentData improvementData) : base(
            improvementSettings, improvementData)
        {
            moneyData = new ModifiableValueData(
                GetType(),
                ModifiableValueData.ModifierType.Sum);
        }
        
        public override string GetDescription()
        {
            // The added amount is shown as a percentage: 0.1 per level at level 3 adds 0.3 and
            // reads 30%.
            return $"{LocalizationManager.GetText(ImprovementSettings.DescriptionLocalizationKey)}: {ImprovementSavableData.GetCoefficient(ImprovementSettings.RewardMultiplierPerLevel) * 100}%";
        }
        
        protected override void OnUpgrade()
        {
            UpdateModifier();
        }
        
        private void UpdateModifier()
        {
            var value = ImprovementSavableData.GetCoefficient(ImprovementSettings.RewardMultiplierPerLevel);
            moneyData.Value = value;
        }

        public override void Apply(PlayerStateBehaviour player)
        {
            base.Apply(player);
            player.StatsManagerPlayer.RewardMultiplier.AddModifier(moneyData);
            // Set after registering so the modifier matches the current level; OnUpgrade refreshes
            // it after later level-ups.
            UpdateModifier();
        }

        public override void Cancel()
        {
            // Removes the modifier before base.Cancel runs, as MaxStaminaTalent does and unlike
            // most other talents here.
            player.StatsManagerPlayer.RewardMultiplier.DeleteModifier(moneyData);
            base.Cancel();
        }

        private readonly ModifiableValueData moneyData;
        
        [System.Serializable]
        public class Settings : TalentSettings
        {
            [Lean.Localization.LeanTranslationName]
            public string DescriptionLocalizationKey;
            public float RewardMultiplierPerLevel = 0.1f;
        }
    }
}
