/*
 * Heals the player on each kill made while health is below maximum. The OnKill stream is filtered
 * by that health check. Each remaining kill adds a HealEffect whose amount scales with HealPercent
 * and the stack count. Its lifetime comes from the shared HealEffect settings.
 */
using System;

using Effects;

using Effects.Base;

using Effects.Concrete;

using ScrObj;

using UniRx;

using UnityEngine;

namespace Buffs
{
    public class KillHealingBuff : Buff<KillHealingBuff.Settings, BuffData>
    {
        private readonly EffectFactory effectFactory;
        private readonly EffectsSettings effectsSettings;

        public override string Description => string.Format(GetBuffName(), ImprovementSettings.HealPercent);

        public KillHealingBuff(Settings settings, BuffData data, EffectFactory effectFactory, EffectsSettings effectsSettings) : base(settings, data)
        {
            this.effectFactory = effectFactory;
            this.effectsSettings = effectsSettings;
        }

        public override void Apply(PlayerStateBehaviour player)
        {
            base.Apply(player);
            // Kills made at full health are dropped before any effect is created.
            player.OnKill.Where(_ => player.StatsManagerPlayer.Health.Value < player.StatsManagerPlayer.Health.MaxValue.Value)
                .Subscribe(OnKillEnemy)
                .AddTo(disposable);
        }

        private void OnKillEnemy(DamageResponseData response)
        {
            Heal();
        }

        private void Heal()
        {
            // Max health 150, HealPercent 2 and Count 1 give 3. Any result under 1 is raised to 1,
            // so a qualifying kill heals at least one point.
            float healthToHeal = Mathf.Max(
                player.StatsManagerPlayer.Health.MaxValue.Value * ImprovementSettings.HealPercent * ImprovementSavableData.Count / 100,
                1);
            // Only the lifetime comes from the HealEffect settings; the heal amount comes from
            // this buff.
            Effect.Data healSettings = effectsSettings.GetSettings(typeof(HealEffect));
            Effect effect = effectFactory.Create(typeof(HealEffect), 1, healthToHeal, 0, healSettings.LifeTime, Rarity.Common, player);
            player.AddEffect(effect);
        }

        protected override void CountChanged()
        {

        }

        [Serializable]
        public class Settings : BuffSettings
        {
            [Header("Процент лечения от максимального хп")]
            public float HealPercent = 2;
        }
    }
}
