/*
 * Multiplies player damage while health is at or below a fraction of max health, and removes the
 * boost once health rises above it.
 */
using System;
using Managers;
using Models;
using UniRx;
using UnityEngine;

namespace Buffs
{
    public class BuffLowHealthMoreDamage : Buff<BuffLowHealthMoreDamage.Settings, BuffData>
    {
        [Serializable]
        public class Settings : BuffSettings
        {
            [Header("Процент здоровья от максимального, для активации")]
            public float HealthPercent = .3f;
            [Header("Множитель урона")]
            public float DamageMultiplier = .5f;
        }

        public override string Description =>
            String.Format(GetBuffName(), Mathf.RoundToInt(ImprovementSettings.DamageMultiplier * 100), Mathf.RoundToInt(ImprovementSettings.HealthPercent * 100));

        private StatsManagerPlayer playerStatsManager;
        private ModifiableValueData modifier;
        
        public BuffLowHealthMoreDamage(Settings settings, BuffData data) : base(settings, data)
        {
        }

        public override void Apply(PlayerStateBehaviour player)
        {
            base.Apply(player);

            // The modifier must exist before SetModifier writes its Value; it starts neutral at 1.
            modifier = new ModifiableValueData(GetType(), 1, ModifiableValueData.ModifierType.Multiply);
            SetModifier();
            playerStatsManager = player.StatsManagerPlayer;

            // Fractions are compared, for example with max 100 and HealthPercent 0.3, health 30
            // gives 0.3 and activates while 31 deactivates.
            var activator = playerStatsManager.Health.ObservableValue
                .Where(x => x / playerStatsManager.Health.MaxValue.Value <= ImprovementSettings.HealthPercent)
                .SelectTo(true);
            
            var deactivator = playerStatsManager.Health.ObservableValue
                .Where(x => x / playerStatsManager.Health.MaxValue.Value > ImprovementSettings.HealthPercent)
                .SelectTo(false);

            // DistinctUntilChanged means the modifier is added or removed only when health crosses
            // the threshold, not on every health change.
            activator.Merge(deactivator)
                .DistinctUntilChanged()
                .Subscribe(x =>
                {
                    if (x)
                    {
                        playerStatsManager.Damage.AddModifier(modifier);
                    }
                    else
                    {
                        playerStatsManager.Damage.DeleteModifier(modifier);
                    }
                })
                .AddTo(disposable);
        }

        /// <summary>
        /// The boost grows per stack, for example DamageMultiplier 0.5 with Count 2 gives 2.0. It
        /// updates the same instance that AddModifier and DeleteModifier use.
        /// </summary>
        private void SetModifier() => modifier.Value = 1 + (ImprovementSettings.DamageMultiplier * ImprovementSavableData.Count);

        protected override void CountChanged() => SetModifier();

        public override void Cancel()
        {
            base.Cancel();
            playerStatsManager.Damage.DeleteModifier(modifier);
            disposable?.Dispose();
        }
    }
}
