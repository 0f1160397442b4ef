/*
 * Adds MaxStaminaPerLevel times the talent level to the player's maximum stamina through a Sum
 * modifier added on Apply and removed on Cancel.
 */
using Architecture;
using Custom;
using Models;
using UniRx;
namespace Talents
{
    public class MaxStaminaTalent : Talent<MaxStaminaTalent.Settings, TalentData>
    {
        public MaxStaminaTalent(Settings improvementSettings, TalentData improvementData) : base(
            improvementSettings, improvementData)
        {
            MaxStaminaData = new ModifiableValueData(
                GetType(),
                ModifiableValueData.ModifierType.Sum);
        }

        public override string GetDescription()
        {
            // The bonus is printed unscaled with a percent sign: 20 per level at level 2 reads
            // 40%.
            return $"{LocalizationManager.GetText(ImprovementSettings.DescriptionLocalizationKey)}: {ImprovementSavableData.GetCoefficient(ImprovementSettings.MaxStaminaPerLevel)}%";
        }
        
        protected override void OnUpgrade()
        {
            UpdateModifier();
        }
        
        private void UpdateModifier()
        {
            var value = ImprovementSavableData.GetCoefficient(ImprovementSettings.MaxStaminaPerLevel);
            MaxStaminaData.Value = value;
        }
        
        public override void Apply(PlayerStateBehaviour player)
        {
            base.Apply(player);
            player.StatsManagerPlayer.Stamina.MaxValue.AddModifier(MaxStaminaData);
            // Sets the value after registering so the modifier matches the current level;
            // OnUpgrade refreshes it later.
            UpdateModifier();
        }

        public override void Cancel()
        {
            // Removes the modifier before base.Cancel runs, so player is read before the base
            // class does its cancel work.
            player.StatsManagerPlayer.Stamina.MaxValue.DeleteModifier(MaxStaminaData);
            base.Cancel();
        }

        private readonly ModifiableValueData MaxStaminaData;

        [System.Serializable]
        public class Settings : TalentSettings
        {
            [Lean.Localization.LeanTranslationName]
            public string DescriptionLocalizationKey;
            /// <summary>
            /// Absolute stamina added per level.
            /// </summary>
            public float MaxStaminaPerLevel = 20;
        }
    }
}
