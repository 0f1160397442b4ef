/*
 * Raises outgoing damage against enemies slowed by a SlowdownEffect, scaling each DamageData Value
 * from OnPreHit in place.
 */
using System;


using Effects;

using Effects.Concrete;

using Models;

using UniRx;

using UnityEngine;

namespace Buffs
{
    public class MoreDamageToSlowEnemiesBuff : Buff<MoreDamageToSlowEnemiesBuff.Settings, BuffData>
    {
        /// <summary>
        /// DamageMultiplier is shown as a percentage, so 0.3 appears as 30.
        /// </summary>
        public override string Description => string.Format(GetBuffName(), ImprovementSettings.DamageMultiplier * 100);

        public MoreDamageToSlowEnemiesBuff(Settings settings, BuffData data) : base(settings, data)
        {

        }

        public override void Apply(PlayerStateBehaviour player)
        {
            base.Apply(player);
            player.OnPreHit
                .Subscribe(OnPreHitEnemy)
                .AddTo(disposable);
        }

        private void OnPreHitEnemy(DamageData damageData)
        {
            if (damageData.Target is StateBehaviour enemy)
            {
                // Only the presence of a SlowdownEffect matters, not its strength.
                if (enemy.EffectManager.Contains(typeof(SlowdownEffect)))
                {
                    // Stacks add linearly: 0.3 with Count 3 gives 1.9, so 20 damage becomes 38.
                    float multiplier = 1 + (ImprovementSettings.DamageMultiplier * ImprovementSavableData.Count);

                    damageData.Value *= multiplier;
                }
            }
        }

        protected override void CountChanged()
        {

        }

        [Serializable]
        public class Settings : BuffSettings
        {
            [Header("Множитель урона при эффекте")]
            public float DamageMultiplier = 0.3f;
        }
    }
}
