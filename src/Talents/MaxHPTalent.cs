/*
 * Raises the player's maximum health by MaxHPPerLevel times the talent level through a Sum
 * modifier. The new maximum is then passed to the health value's ChangeAt on Apply and to ChangeTo
 * on Cancel.
 */
using Architecture;
using Custom;
using Models;
using UniRx;
namespace Talents
{
    public class MaxHPTalent : Talent<MaxHPTalent.Settings, TalentData>
    {
        
        public MaxHPTalent(Settings improvementSettings, TalentData improvementData) : base(improvementSettings, improvementData)
        {
            hpData = new ModifiableValueData(
                GetType(),
                ImprovementSettings.MaxHPPerLevel,
                ModifiableValueData.ModifierType.Sum);
        }

        public override string GetDescription()
        {
            var value = LocalizationManager.GetText(ImprovementSettings.HpLocalizationKey);
            // Shows the talent name, the absolute bonus and the localized HP word, e.g. 10 per
            // level at level 2 gives 20.
            return $"{GetTalentName()}: {ImprovementSavableData.GetCoefficient(ImprovementSettings.MaxHPPerLevel)} {value}";
        }
        
        protected override void OnUpgrade()
        {
            UpdateModifier();
        }
        
        private void UpdateModifier()
        {
            var value = ImprovementSavableData.GetCoefficient(ImprovementSettings.MaxHPPerLevel);
            hpData.Value = value;
        }

        public override void Apply(PlayerStateBehaviour player)
        {
            base.Apply(player);
            // The value is set before AddModifier, so the MaxValue.Value read below already
            // includes the current level's bonus.
            UpdateModifier();
            player.StatsManagerPlayer.Health.MaxValue.AddModifier(hpData);
            player.StatsManagerPlayer.Health.ChangeAt(player.StatsManagerPlayer.Health.MaxValue.Value);
        }

        public override void Cancel()
        {
            base.Cancel();
            player.StatsManagerPlayer.Health.MaxValue.DeleteModifier(hpData);
            // Runs after DeleteModifier, so it receives the maximum without this talent's bonus.
            player.StatsManagerPlayer.Health.ChangeTo(player.StatsManagerPlayer.Health.MaxValue.Value);
        }
        
        private readonly ModifiableValueData hpData;

        [System.Serializable]
        public class Settings : TalentSettings
        {
            [Lean.Localization.LeanTranslationName]
            public string HpLocalizationKey;
            public float MaxHPPerLevel = 10;
        }
    }
}
