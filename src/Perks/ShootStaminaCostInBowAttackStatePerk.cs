/*
 * Perk that lowers shot stamina cost only while the player is in BowAttackStatePlayer. Apply sets
 * the modifier from the current state, follows later state changes, and adds it to
 * ShootStaminaCost. OnUpgrade recomputes it for the new level, and Cancel removes the modifier.
 */
using System;
using Models;
using UniRx;

namespace Perks
{
    public class ShootStaminaCostInBowAttackStatePerk : Perk<ShootStaminaCostInBowAttackStatePerk.Settings, PerkData>
    {
        private readonly ModifiableValueData shootStaminaCostModifier;

        public override float DescriptionValue => CalculateValue() *100 ;

        public override string Measure => "%";

        public ShootStaminaCostInBowAttackStatePerk(Settings settings, PerkData data) : base(settings, data)
        {
            shootStaminaCostModifier = new ModifiableValueData(GetType(), ModifiableValueData.ModifierType.Multiply);
        }

        public override void Apply(PlayerStateBehaviour player)
        {
            base.Apply(player);
            // The value is set before the modifier is added, so the stat never sees a stale value.
            UpdateModifier(player.CurrentState.Value);
            player.CurrentState.Subscribe(UpdateModifier).AddTo(disposable);
            player.StatsManagerPlayer.ShootStats.ShootStaminaCost.AddModifier(shootStaminaCostModifier);
        }

        protected override void OnUpgrade()
        {
            UpdateModifier(player.CurrentState.Value);
        }

        private void UpdateModifier(State state)
        {
            // With the default 0.2 at level 2, bow attacks cost 0.6 of normal; at level 5 the
            // multiplier reaches 0. Other states stay at 1.
            shootStaminaCostModifier.Value = state is BowAttackStatePlayer ? 1f - CalculateValue() : 1f;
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
