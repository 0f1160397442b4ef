/*
 * Scales the player's dodge percent by 1 plus DexterityPerLevel times the talent level, through a
 * modifier added on Apply and removed on Cancel.
 */
using Architecture;
using Custom;
using Models;
using UniRx;
namespace Talents
{
    public class DexterityTalent : Talent<DexterityTalent.Settings, TalentData>
    {
        public DexterityTalent(Settings improvementSettings, TalentData improvementData) : base(improvementSettings, improvementData)
        {
            // A Multiply modifier, so its value is a factor: with 0.05 per level, level 3 gives
            // 1.15.
            DexterityData = new ModifiableValueData(
                GetType(),
                ModifiableValueData.ModifierType.Multiply);
        }

        public override string GetDescription()
        {
            // Shows only the bonus as a percentage, e.g. 0.05 at level 2 reads 10%.
            return $"{LocalizationManager.GetText(ImprovementSettings.DescriptionLocalizationKey)}: {ImprovementSavableData.GetCoefficient(ImprovementSettings.DexterityPerLevel) * 100}%";
        }

        protected override void OnUpgrade()
        {
            UpdateModifier();
        }
        
        private void UpdateModifier()
        {
            var value = 1 + ImprovementSavableData.GetCoefficient(ImprovementSettings.DexterityPerLevel);
            DexterityData.Value = value;
        }

        public override void Apply(PlayerStateBehaviour player)
        {
            base.Apply(player);
            player.StatsManagerPlayer.DodgePercent.AddModifier(DexterityData);
            // Refreshing after AddModifier makes the registered modifier carry the current level;
            // OnUpgrade keeps it current on later upgrades.
            UpdateModifier();
        }

        public override void Cancel()
        {
            base.Cancel();
            player.StatsManagerPlayer.DodgePercent.DeleteModifier(DexterityData);
        }


        private readonly ModifiableValueData DexterityData;

        [System.Serializable]
        public class Settings : TalentSettings
        {
            [Lean.Localization.LeanTranslationName]
            public string DescriptionLocalizationKey;
            public float DexterityPerLevel = 0.05f;
        }
    }
}
