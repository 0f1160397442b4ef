/*
 * Lets a Warrior's next melee attack after a jump deal extra damage for each enemy the jump hit.
 * The jump-hit stream records the hit count, and the pre-melee stream consumes it once and then
 * resets it to zero.
 */
using System;
using Blessings;
using Communicate;
using Perks;
using Player;
using UniRx;

namespace WarriorJumpPerks
{
    public class NextHitDamageByJumpPerk : Perk<NextHitDamageByJumpPerk.Settings, PerkData>
    {
        [Serializable]
        public class Settings : PerkSettings
        {
            public float DamageMultiplier = 0.05f;
            public float DamageMultiplierPerLevel = 0.03f;
        }

        private int jumpHitCount;

        public NextHitDamageByJumpPerk(Settings improvementSettings, PerkData improvementData) : base(improvementSettings, improvementData)
        {
        }

        public override float DescriptionValue => CalculateValue() * 100;
        public override string Measure => Custom.MyMeasure.GetText(Custom.MeasureType.Percent);

        public override void Apply(PlayerStateBehaviour player)
        {
            base.Apply(player);
            if (player is Warrior warrior)
            {
                warrior.OnShoot
                    .Where(x => x is JumpProjectile)
                    .Select(x => x as JumpProjectile)
                    .SelectManyLatest(x => x.OnJumpHit)
                    .Select(x => x.Length)
                    .Do(x => jumpHitCount = x)
                    .Subscribe()
                    .AddTo(disposable);

                warrior.OnPreMeleeAttack
                    .Where(_ => jumpHitCount > 0)
                    .Do(x =>
                    {
                        // At level 3 the rate is 0.05 + 0.03 × 2 = 0.11, so three hits turn 100
                        // damage into 133.
                        x.Value += x.Value * (jumpHitCount * CalculateValue());
                        jumpHitCount = 0;
                    })
                    .Subscribe()
                    .AddTo(disposable);
            }
        }

        private float CalculateValue()
        {
            // Level 1 yields the base multiplier alone, since the per-level term is scaled by
            // level minus one.
            return ImprovementSettings.DamageMultiplier + ImprovementSettings.DamageMultiplierPerLevel * (ImprovementSavableData.Level - 1);
        }
    }
}
