/*
 * Gives the player a chance to heal when a hit lands on a bleeding enemy. OnHit responses are
 * filtered to StateBehaviour targets that carry a BleedingEffect. A random roll then decides. A
 * successful roll adds a HealEffect sized from the player's maximum health and the buff's stack
 * count.
 */
using System;

using UniRx;

using UnityEngine;

using Effects.Concrete;

using Effects.Base;


using Effects;

using Communicate;

namespace Buffs
{
    public class HealByAttackingBleedingEnemiesBuff : Buff<HealByAttackingBleedingEnemiesBuff.Settings, BuffData>
    {
        private readonly EffectFactory effectFactory;

        public override string Description => string.Format(GetBuffName(), ImprovementSettings.HealPercent);

        public HealByAttackingBleedingEnemiesBuff(Settings settings, BuffData data, EffectFactory effectFactory) : base(settings, data)
        {
            this.effectFactory = effectFactory;
        }

        public override void Apply(PlayerStateBehaviour player)
        {
            base.Apply(player);
            player.OnHit
                .Subscribe(OnHitEnemy)
                .AddTo(disposable);
        }

        private void OnHitEnemy(DamageResponseData response)
        {
            if (response.RawData.Target is StateBehaviour enemy)
            {
                // Random.Range with integers excludes 100, so it yields 0 to 99. ChanceToHeal 0.3
                // becomes 30, so rolls 0 to 29 pass: 30 percent of qualifying hits.
                if (enemy.EffectManager.Contains(typeof(BleedingEffect))
                    && UnityEngine.Random.Range(0, 100) < (int)(ImprovementSettings.ChanceToHeal * 100f))
                {
                    Heal();
                }
            }
        }

        private void Heal()
        {
            // Stacks multiply the integer percent: HealPercent 1 with Count 3 gives 3.
            int percentOfHeal = ImprovementSettings.HealPercent * ImprovementSavableData.Count;

            // Max health 200 at 3 percent gives 6, which Mathf.Round below leaves unchanged.
            float healthToHeal = player.StatsManagerPlayer.Health.MaxValue.Value * percentOfHeal / 100;
            Effect effect = effectFactory.Create(typeof(HealEffect), 1, Mathf.Round(healthToHeal), 0, 0, Rarity.Common, player);
            player.AddEffect(effect);
        }

        protected override void CountChanged()
        {

        }

        [Serializable]
        public class Settings : BuffSettings
        {
            [Header("Процент лечения хп ирока от максимального хп игрока, при ударе по врагу")]
            public int HealPercent = 1;
            public float ChanceToHeal = 0.3f;
        }
    }
}
