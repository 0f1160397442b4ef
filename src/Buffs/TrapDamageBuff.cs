/*
 * Reduces incoming damage whose source is a Trap. The reduction grows with stacks and is capped at
 * the whole hit.
 */
using System;
using Player;
using UniRx;
using UnityEngine;

namespace Buffs
{
    public class TrapDamageBuff : Buff<TrapDamageBuff.Settings, BuffData>
    {
        public TrapDamageBuff(Settings improvementSettings, BuffData improvementData) : base(improvementSettings, improvementData)
        {
        }

        [Serializable]
        public class Settings : BuffSettings
        {
            [Header("Множитель скоости при эффекте")]
            public float DefenceMultiplier = 0.5f;
        }

        /// <summary>
        /// Shows the per-stack percentage, not the clamped total.
        /// </summary>
        public override string Description => string.Format(GetBuffName(), ImprovementSettings.DefenceMultiplier * 100);

        protected override void CountChanged()
        {
        }

        public override void Apply(PlayerStateBehaviour player)
        {
            base.Apply(player);
            player.OnPreDamage
                .Select(x=>x)
                .Where(x=>x.DamageSource != null && x.DamageSource is Trap)
                .Subscribe(x =>
                {
                    var value = x.Value * CalculateValue();
                    // Example: DefenceMultiplier 0.5, Count 1 and a hit of 40 remove 20. At Count
                    // 2 or more the factor clamps to 1 and the whole hit is removed.
                    x.Value -= value;
                })
                .AddTo(disposable);
        }

        private float CalculateValue()
        {
            return Mathf.Clamp(ImprovementSettings.DefenceMultiplier * ImprovementSavableData.Count, 0, 1);
        }
    }
}
