/*
 * Raises outgoing damage against enemies that carry at least EffectCount effects of any kind. The
 * check runs on each DamageData from OnPreHit and scales its Value in place.
 */
using System;



using Models;

using UniRx;

using UnityEngine;

namespace Buffs
{
    public class MoreDamageToEffectedEnemiesBuff : Buff<MoreDamageToEffectedEnemiesBuff.Settings, BuffData>
    {
        /// <summary>
        /// The multiplier is shown as a rounded whole percent (0.3 as 30), followed by the required
        /// effect count.
        /// </summary>
        public override string Description => string.Format(GetBuffName(), Mathf.RoundToInt(ImprovementSettings.DamageMultiplier * 100), ImprovementSettings.EffectCount);

        public MoreDamageToEffectedEnemiesBuff(Settings settings, BuffData data) : base(settings, data)
        {

        }

        public override void Apply(PlayerStateBehaviour player)
        {
            base.Apply(player);
            player.OnPreHit
                .Subscribe(damageData =>
                {
                    if (damageData.Target is StateBehaviour enemy)
                    {
                        // Counts the entries in EffectDict. With the default EffectCount of 2, an
                        // enemy needs two entries; fewer leaves the damage untouched.
                        if (enemy.EffectManager.EffectDict.Count >= ImprovementSettings.EffectCount)
                        {
                            // 0.3 with Count 1 gives 1.3, so 50 damage becomes 65.
                            float multiplier = 1 + (ImprovementSettings.DamageMultiplier * ImprovementSavableData.Count);

                            damageData.Value *= multiplier;
                        }
                    }
                })
                .AddTo(disposable);
        }

        protected override void CountChanged()
        {

        }

        [Serializable]
        public class Settings : BuffSettings
        {
            [Header("Кол-во эффектов на враге для срабатывания")]
            public int EffectCount = 2;
            [Header("Модификатор (умножение) дополнительного урона")]
            public float DamageMultiplier = 0.3f;
        }
    }
}
