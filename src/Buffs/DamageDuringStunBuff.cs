/*
 * Multiplies the damage of each player hit on a stunned target, with the bonus growing per stack.
 */
using System;
using Architecture;
using Communicate;
using UniRx;

namespace Buffs
{
    public class DamageDuringStunBuff : Buff<DamageDuringStunBuff.Settings, BuffData>
    {
        [Serializable]
        public class Settings : BuffSettings
        {
            public float DamagePerLevel = 0.2f;
        }

        public override string Description => String.Format(GetBuffName(), CalculateValue() * 100);

        protected override void CountChanged()
        {
        }

        public DamageDuringStunBuff(Settings settings, BuffData data) : base(settings, data)
        {
        }

        public override void Apply(PlayerStateBehaviour player)
        {
            base.Apply(player);
            player.OnPreHit.Subscribe(OnPreprocessDamage).AddTo(disposable);
        }

        /// <summary>
        /// For example, DamagePerLevel 0.2 with Count 2 gives 0.4, which the description shows as
        /// 40.
        /// </summary>
        private float CalculateValue() => ImprovementSettings.DamagePerLevel * ImprovementSavableData.Count;

        private void OnPreprocessDamage(DamageData damageData)
        {
            // Only targets that are ICommunicate and report IsStunned are affected; any other
            // target's damage is left unchanged.
            if (damageData.Target is ICommunicate enemy &&
                enemy.IsStunned)
            {
                damageData.Value *= (1 + CalculateValue());
            }
        }
    }
}
