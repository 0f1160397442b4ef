/*
 * Heals the player on each kill of a stunned target. The heal is a fraction of max health that
 * scales with the stack count.
 */
using System;
using Communicate;
using Effects.Base;
using Effects.Concrete;
using Player;
using UniRx;

namespace Buffs
{
    public class StunVampirismBuff : Buff<StunVampirismBuff.Settings, BuffData>
    {
        [Serializable]
        public class Settings : BuffSettings
        {
            public float HealPerLevel = 0.05f;
        }

        private EffectFactory effectFactory;

        /// <summary>
        /// The shown percentage follows the current stacks, e.g. 0.05 × 3 gives 15.
        /// </summary>
        public override string Description => string.Format(GetBuffName(), CalculateValue() * 100);

        protected override void CountChanged()
        {
        }

        public StunVampirismBuff(Settings buffSettings,
            BuffData buffData, EffectFactory effectFactory) : base(
            buffSettings,
            buffData)
        {
            this.effectFactory = effectFactory;
        }

        public override void Apply(PlayerStateBehaviour player)
        {
            base.Apply(player);
            player.OnKill
                .Where(damageData =>
                {
                    // A target that does not implement ICommunicate casts to null and is filtered
                    // out, so only stunned ICommunicate targets count.
                    var communicate = damageData.RawData.Target as ICommunicate;
                    return communicate != null && communicate.IsStunned;
                })
                .Subscribe(_ =>
                {
                    // Example: max health 300, HealPerLevel 0.05 and Count 2 give 300 × 0.1 = 30
                    // healed.
                    var healValue = player.StatsManagerPlayer.Health.MaxValue.Value * CalculateValue();
                    // Unlike HealOnCritKillBuff, this passes 0.1 rather than 0 as the last numeric
                    // argument to the heal effect.
                    var effect = effectFactory.Create(typeof(HealEffect), 1, healValue, 0f, 0.1f,
                        Rarity.Common, player);
                    player.AddEffect(effect);
                })
                .AddTo(disposable);
        }

        private float CalculateValue()
        {
            return ImprovementSettings.HealPerLevel * ImprovementSavableData.Count;
        }
    }
}
