/*
 * Every half second, counts nearby enemies that carry at least one effect. When there are enough
 * of them, the player's damage modifier is raised for Timer seconds and then reset to 1. The stack
 * count plays no part.
 */
using System;
using System.Linq;
using Effects;
using Models;
using UniRx;
using UnityEngine;

namespace Buffs
{
    public class EffectDamageBuff : Buff<EffectDamageBuff.Settings, BuffData>
    {
        [Serializable]
        public class Settings : BuffSettings
        {
            public int EffectCount = 3;
            public float DamageMultiplier = .2f;
            public float OverlapRadius = 2;
            public float Timer = 5;
        }

        private readonly ModifiableValueData modifiableValueData;
        
        public EffectDamageBuff(Settings improvementSettings, BuffData improvementData) : base(improvementSettings, improvementData)
        {
            modifiableValueData = new ModifiableValueData(GetType(), 1, ModifiableValueData.ModifierType.Multiply);
        }
        
        public override string Description => String.Format(GetBuffName(), ImprovementSettings.DamageMultiplier * 100,
            ImprovementSettings.Timer, ImprovementSettings.EffectCount);
        
        protected override void CountChanged()
        {
            // Т.к. мы считаем все эффекты независимо от появления нового, то количество роли не играет
        }

        public override void Apply(PlayerStateBehaviour player)
        {
            base.Apply(player);
            // Registered once at the neutral value 1; the stream below only changes its Value.
            player.StatsManagerPlayer.Damage.AddModifier(modifiableValueData);

            Observable.Interval(TimeSpan.FromSeconds(.5))
                .Select(_ => Physics2D.OverlapCircleAll(player.transform.position, ImprovementSettings.OverlapRadius, LayerMask.GetMask("Enemy", "GhostEnemy")))
                .Select(enemies => enemies.Where(e => e.GetComponent<EnemyStateBehaviour>() != null))
                .Where(enemies => enemies.Count(e => e.GetComponent<EnemyStateBehaviour>().EffectManager.EffectDict.Count > 0) >=
                                  ImprovementSettings.EffectCount)
                .Where(_ => Math.Abs(modifiableValueData.Value - 1) < float.Epsilon)
                .Do(_ => { modifiableValueData.Value = 1 + ImprovementSettings.DamageMultiplier; })
                .Delay(TimeSpan.FromSeconds(ImprovementSettings.Timer))
                .Subscribe(_ => { modifiableValueData.Value = 1; })
                .AddTo(disposable);
        }

        public override void Cancel()
        {
            base.Cancel();
            
            // Removes the same instance that Apply registered.
            player.StatsManagerPlayer.Damage.DeleteModifier(modifiableValueData);
        }
    }
}
