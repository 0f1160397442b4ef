/*
 * Perk that boosts shooting speed while the player stands still in a shooting state. For an Archer
 * the state is BowAttackStatePlayer, and for other players it is ShootStatePlayer. Apply adds a
 * multiply modifier to the shoot duration multiplier, then updates it from the current movement
 * and again on every state or movement change. Cancel removes the modifier.
 */
using System;
using Models;
using UnityEngine;
using UniRx;

namespace Perks
{
    public class ShootSpeedOnStayPerk : Perk<ShootSpeedOnStayPerk.Settings, PerkData>
    {
        private readonly ModifiableValueData shootDurationModifier;
        /// <summary>
        /// Set only by the state subscription, so it starts false until the first state value
        /// arrives.
        /// </summary>
        private bool isShootState;

        /// <summary>
        /// Not rounded, unlike some other perks. Level 3 with the default 0.25 shows 75.
        /// </summary>
        public override float DescriptionValue => CalculateValue() * 100;

        public override string Measure => "%";

        public ShootSpeedOnStayPerk(Settings settings, PerkData data) : base(settings, data)
        {
            shootDurationModifier = new ModifiableValueData(GetType(), ModifiableValueData.ModifierType.Multiply);
        }

        public override void Apply(PlayerStateBehaviour player)
        {
            base.Apply(player);
            player.StatsManagerPlayer.ShootStats.ShootDurationMultiplier.AddModifier(shootDurationModifier);

            Vector2 movement = player.PlayerInputManager.Movement.Value;
            UpdateModifier(movement);

            player.CurrentState.Subscribe(x =>
                {
                    // The player type decides which state counts as shooting.
                    if (player is Archer)
                        isShootState = x is BowAttackStatePlayer;
                    else
                        isShootState = x is ShootStatePlayer;
                    // Movement is read again here, because the modifier needs both the new state
                    // and the current movement.
                    UpdateModifier(player.PlayerInputManager.Movement.Value);
                })
                .AddTo(disposable);
            player.PlayerInputManager.Movement.Subscribe(UpdateModifier).AddTo(disposable);
        }
        protected override void OnUpgrade()
        {
            // A zero movement is passed, so the new level's value applies at once if the player is
            // in a shooting state.
            UpdateModifier(Vector2.zero);
        }
        private void UpdateModifier(Vector2 movement)
        {
            isWorking = movement != Vector2.zero;
            OnAnyChange.OnNext(this);
            // The bonus is 1 + 0.25 * level. With the default at level 2, standing and shooting
            // gives 1.5, and anything else gives 1.
            shootDurationModifier.Value = movement == Vector2.zero && isShootState ? 1f + CalculateValue() : 1f;
        }

        private float CalculateValue()
        {
            return ImprovementSettings.ShootSpeedPerLevel * ImprovementSavableData.Level;
        }

        public override void Cancel()
        {
            base.Cancel();
            player.StatsManagerPlayer.ShootStats.ShootDurationMultiplier.DeleteModifier(shootDurationModifier);
        }

        [Serializable]
        public class Settings : PerkSettings
        {
            public float ShootSpeedPerLevel = 0.25f;
        }
    }
}
