/*
 * Adds RadiusPerLevel times the talent level to the player's experience magnet radius through a
 * Sum modifier that lives from Apply until Cancel.
 */
using Architecture;
using Custom;
using Models;
using UniRx;
namespace Talents
{
    public class GetEXPRadiusTalent : Talent<GetEXPRadiusTalent.Settings, TalentData>
    {
        public GetEXPRadiusTalent(Settings improvementSettings, TalentData improvementData) :base(improvementSettings, improvementData)
        {
            // A Sum modifier, so the value is added as is: 0.3 per level at level 2 adds 0.6.
            radiusData = new ModifiableValueData(
                GetType(),
                ModifiableValueData.ModifierType.Sum);
        }
        
        public override string GetDescription()
        {
            // The added amount is shown times 100 with a percent sign, so level 2 reads 60%.
            return $"{LocalizationManager.GetText(ImprovementSettings.DescriptionLocalizationKey)}: {ImprovementSavableData.GetCoefficient(ImprovementSettings.RadiusPerLevel) * 100}%";
        }
        
        protected override void OnUpgrade()
        {
            UpdateModifier();
        }
        
        private void UpdateModifier()
        {
            var value = ImprovementSavableData.GetCoefficient(ImprovementSettings.RadiusPerLevel);
            radiusData.Value = value;
        }

        public override void Apply(PlayerStateBehaviour player)
        {
            base.Apply(player);
            player.StatsManagerPlayer.ExpMagnetRadius.AddModifier(radiusData);
            // Set after registering so the added amount matches the current level; OnUpgrade
            // updates it on later level-ups.
            UpdateModifier();
        }

        public override void Cancel()
        {
            base.Cancel();
            player.StatsManagerPlayer.ExpMagnetRadius.DeleteModifier(radiusData);
        }

        private readonly ModifiableValueData radiusData;
        
        [System.Serializable]
        public class Settings : TalentSettings
        {
            [Lean.Localization.LeanTranslationName]
            public string DescriptionLocalizationKey;
            public float RadiusPerLevel = 0.3f;
        }
    }
}
