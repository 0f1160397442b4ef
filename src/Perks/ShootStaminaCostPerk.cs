/*
 * Perk that lowers shot stamina cost at all times with a multiply modifier on ShootStaminaCost.
 * The value is set on Apply and again on each upgrade, and Cancel removes the modifier.
 */
using System;
using Models;

namespace Perks
{
    public class ShootStaminaCostPerk : Perk<ShootStaminaCostPerk.Settings, PerkData>
    {
        private readonly ModifiableValueData shootStaminaCostModifier;

        public override float DescriptionValue => CalculateValue() *100 ;

        public override string Measure => "%";

        public ShootStaminaCostPerk(Settings settings, PerkData data) : base(settings, data)
        {
            shootStaminaCostModifier = new ModifiableValueData(GetType(), ModifiableValueData.ModifierType.Multiply);
        }

        public override void Apply(PlayerStateBehaviour player)
        {
            base.Apply(player);
            // The value is set before the modifier is added, so it applies at once.
            UpdateModifier();
            player.StatsManagerPlayer.ShootStats.ShootStaminaCost.AddModifier(shootStaminaCostModifier);
        }

        protected override void OnUpgrade()
        {
            UpdateModifier();
        }

        private void UpdateModifier()
        {
            // The multiplier is 1 - 0.2 * level with the default. Level 1 gives 0.8 and level 3
            // gives 0.4.
            shootStaminaCostModifier.Value = 1f - CalculateValue();
        }

        private float CalculateValue()
        {
            // The reduction grows linearly from level 1, with no base term.
            return ImprovementSettings.ShootStaminaCost * ImprovementSavableData.Level;
        }
        
        public override void Cancel()
        {
            base.Cancel();
            player.StatsManagerPlayer.ShootStats.ShootStaminaCost.DeleteModifier(shootStaminaCostModifier);
        }

        [Serializable]
        public class Settings : PerkSettings
        {
            public float ShootStaminaCost = 0.2f;
        }
    }
}
