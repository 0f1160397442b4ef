/*
 * Adds flat damage to each hit the player lands on a target that currently has a bleeding effect,
 * scaled by the buff's stack count.
 */
using System;
using Models;
using UniRx;
using UnityEngine;

namespace Buffs
{
    public class BleedingDamageBuff : Buff<BleedingDamageBuff.Settings, BuffData>
    {
        [Serializable]
        public class Settings : BuffSettings
        {
            [Header("Кол-во доп. Урона, при попадании по кровоточащему врагу")]
            public int AdditionalDamage = 10;
        }

        public override string Description => String.Format(GetBuffName(), ImprovementSettings.AdditionalDamage * ImprovementSavableData.Count);

        public BleedingDamageBuff(Settings buffSettings, BuffData buffData) : base(buffSettings, buffData)
        {
        }

        public override void Apply(PlayerStateBehaviour player)
        {
            base.Apply(player);

            player.OnPreHit
                .Subscribe(damageData =>
                {
                    // The target must carry a StateBehaviour, since GetComponent returning null
                    // would throw on EffectManager.
                    if (damageData.Target.GameObject.GetComponent<StateBehaviour>().EffectManager.Contains(typeof(Effects.Concrete.BleedingEffect)))
                    {
                        // Added before the hit resolves, for example AdditionalDamage 10 with
                        // Count 3 adds 30.
                        damageData.Value += ImprovementSettings.AdditionalDamage * ImprovementSavableData.Count;
                    }
                })
                .AddTo(disposable);
        }

        protected override void CountChanged()
        {
            // Не требуется - эффект срабатывает при попадании
        }
    }
}
