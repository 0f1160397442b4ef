/*
 * Perk that lengthens stuns the player causes, using a multiply modifier on StunDuration. The
 * modifier is set to 1 plus DurationPerLevel times the perk level on Apply and on each upgrade,
 * and Cancel removes it.
 */
using System;
using Models;

namespace Perks
{
    public class StunDurationPerk : Perk<StunDurationPerk.Settings, PerkData>
    {
        private ModifiableValueData stunDurationModifier;

        /// <summary>
        /// Shown as a percent. The default 0.3 at level 2 gives 60.
        /// </summary>
        public override float DescriptionValue => CalculateValue() *100;

        public override string Measure => "%";

        public StunDurationPerk(Settings settings, PerkData data) : base(settings, data)
        {
            stunDurationModifier = new ModifiableValueData(GetType(), ModifiableValueData.ModifierType.Multiply);
        }

        public override void Apply(PlayerStateBehaviour player)
        {
            base.Apply(player);

            UpdateModifier();
            player.StatsManagerPlayer.StunDuration.AddModifier(stunDurationModifier);

            OnUpgrade();
        }

        protected override void OnUpgrade()
        {
            UpdateModifier();
        }

        private void UpdateModifier()
        {
            // With the default 0.3 at level 2, the multiplier is 1.6, so stuns last 60% longer.
            stunDurationModifier.Value = 1 + CalculateValue();
        }

        private float CalculateValue()
        {
            return ImprovementSettings.DurationPerLevel * ImprovementSavableData.Level;
        }

        public override void Cancel()
        {
            base.Cancel();
            player.StatsManagerPlayer.StunDuration.DeleteModifier(stunDurationModifier);
        }

        [Serializable]
        public class Settings : PerkSettings
        {
            public float DurationPerLevel = 0.3f;
        }
    }
}
