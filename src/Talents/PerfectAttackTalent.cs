/*
 * Raises both the melee and the shooting perfect-hit multipliers by PerfectAttackDamagePerLevel
 * times the talent level. Each stat gets its own Sum modifier object. Both objects always carry
 * the same value, which UpdateModifier sets on the two together.
 */
using Architecture;
using Custom;
using Models;
using UniRx;
namespace Talents
{
    public class PerfectAttackTalent : Talent<PerfectAttackTalent.Settings, TalentData>
    {
        public PerfectAttackTalent(Settings improvementSettings, TalentData improvementData) : base(improvementSettings, improvementData)
        {
            perfectAttackData = new ModifiableValueData(
                GetType(),
                ModifiableValueData.ModifierType.Sum);
            // A second object with the same settings, rather than sharing perfectAttackData, so
            // each stat holds a distinct modifier.
            perfectShootData = new ModifiableValueData(
                GetType(),
                ModifiableValueData.ModifierType.Sum);
        }

        public override string GetDescription()
        {
            // At level 0 there is no bonus to show, so a separate text key replaces a line reading
            // 0%; otherwise 0.1 per level at level 2 reads 20%.
            if (ImprovementSavableData.Level != 0)
            {
                return
                    $"{LocalizationManager.GetText(ImprovementSettings.DescriptionLocalizationKey)}: {ImprovementSavableData.GetCoefficient(ImprovementSettings.PerfectAttackDamagePerLevel) * 100}%";
            }
            return LocalizationManager.GetText(ImprovementSettings.EmptyDescriptionLocalizationKey);
        }
        
        protected override void OnUpgrade()
        {
            UpdateModifier();
        }
        
        private void UpdateModifier()
        {
            var value = ImprovementSavableData.GetCoefficient(ImprovementSettings.PerfectAttackDamagePerLevel);
            perfectAttackData.Value = value;
            perfectShootData.Value = value;
        }

        public override void Apply(PlayerStateBehaviour player)
        {
            base.Apply(player);
            // The value is set before registering, so both stats see the current level's bonus
            // from the moment they get the modifiers.
            UpdateModifier();
            player.StatsManagerPlayer.AttackStats.PerfectMultiplier.AddModifier(perfectAttackData);
            player.StatsManagerPlayer.ShootStats.PerfectMultiplier.AddModifier(perfectShootData);
        }

        public override void Cancel()
        {
            base.Cancel();
            // Each stat removes its own modifier object, matching the pair added in Apply.
            player.StatsManagerPlayer.AttackStats.PerfectMultiplier.DeleteModifier(perfectAttackData);
            player.StatsManagerPlayer.ShootStats.PerfectMultiplier.DeleteModifier(perfectShootData);
        }

        private readonly ModifiableValueData perfectAttackData;
        private readonly ModifiableValueData perfectShootData;

        [System.Serializable]
        public class Settings : TalentSettings
        {
            [Lean.Localization.LeanTranslationName]
            public string EmptyDescriptionLocalizationKey;
            
            [Lean.Localization.LeanTranslationName]
            public string DescriptionLocalizationKey;
            public float PerfectAttackDamagePerLevel = 0.1f;
        }
    }
}
