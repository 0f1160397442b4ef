/*
 * Scales the player's health value by 1 plus HealthMultiplierPerLevel times the talent level
 * through a Multiply modifier added on Apply and removed on Cancel.
 */
using Architecture;
using Custom;
using Models;
using UniRx;
namespace Talents
{
    public class RecoverableHealthTalent : Talent<RecoverableHealthTalent.Settings, TalentData>
    {
        public RecoverableHealthTalent(Settings improvementSettings, TalentData improvementData) : base(improvementSettings, improvementData)
        {
            // A Multiply modifier, so its value is a factor: 0.1 per level at level 2 gives 1.2.
            healthData = new ModifiableValueData(
                GetType(),
                ModifiableValueData.ModifierType.Multiply);
        }

        public override string GetDescription()
        {
            // Shows only the bonus part as a percentage, so level 2 reads 20%.
            return $"{LocalizationManager.GetText(ImprovementSettings.DescriptionLocalizationKey)}: {ImprovementSavableData.GetCoefficient(ImprovementSettings.HealthMultiplierPerLevel) * 100}%";
        }
        
        protected override void OnUpgrade()
        {
            UpdateModifier();
        }
        
        private void UpdateModifier()
        {
            var value = 1 + ImprovementSavableData.GetCoefficient(ImprovementSettings.HealthMultiplierPerLevel);
            healthData.Value = value;
        }

        public override void Apply(PlayerStateBehaviour player)
        {
            base.Apply(player);
            // The modifier goes on Health itself rather than on Health.MaxValue as in MaxHPTalent.
            player.StatsManagerPlayer.Health.AddModifier(healthData);
            // Set after registering so the factor matches the current level; OnUpgrade keeps it
            // current.
            UpdateModifier();
        }

        public override void Cancel()
        {
            base.Cancel();
            player.StatsManagerPlayer.Health.DeleteModifier(healthData);
        }

        private readonly ModifiableValueData healthData;

        [System.Serializable]
        public class Settings : TalentSettings
        {
            [Lean.Localization.LeanTranslationName]
            public string DescriptionLocalizationKey;
            public float HealthMultiplierPerLevel = 0.1f;
        }
    }
}
