/*
 * Heals the player on each critical kill. The heal is a fraction of max health that grows linearly
 * with the buff's stack count.
 */
using System;
using Effects.Concrete;
using Player;
using UniRx;

namespace Buffs
{
    public class HealOnCritKillBuff : Buff<HealOnCritKillBuff.Settings, BuffData>
    {
        [Serializable]
        public class Settings : BuffSettings
        {
            public float HealPerLevel = 0.1f;
        }

        private EffectFactory effectFactory;

        /// <summary>
        /// The localized name doubles as a format string. The heal fraction is shown as a
        /// percentage, e.g. 0.1 × 2 stacks gives 20.
        /// </summary>
        public override string Description => string.Format(GetBuffName(), CalculateValue() * 100);

        public HealOnCritKillBuff(Settings settings, BuffData data, EffectFactory effectFactory) : base(settings, data)
        {
            this.effectFactory = effectFactory;
        }

        protected override void CountChanged()
        {
        }

        public override void Apply(PlayerStateBehaviour player)
        {
            base.Apply(player);
            // The subscription is disposed together with the buff's disposable group.
            player.OnKill.Subscribe(OnKill).AddTo(disposable);
        }

        private void OnKill(DamageResponseData response)
        {
            if (!response.IsCritical)
                return;

            // Example: max health 200, HealPerLevel 0.1 and Count 3 give 200 × 0.3 = 60, applied
            // as a HealEffect.
            var healValue = player.StatsManagerPlayer.Health.MaxValue.Value * CalculateValue();
            var effect = effectFactory.Create(typeof(HealEffect), 1, healValue, 0, 0, Rarity.Common, player);
            player.AddEffect(effect);
        }

        private float CalculateValue()
        {
            return ImprovementSettings.HealPerLevel * ImprovementSavableData.Count;
        }
    }
}
