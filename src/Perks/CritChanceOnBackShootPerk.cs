/*
 * Adds crit chance to shots whose hit point lies farther from the shooter than the target's
 * position. For the newest shot projectile, each hit measures the owner-to-target and owner-to-hit
 * distances and stores them in fields. When the hit point is farther, the handler adds
 * CalculateValue to the hit's data. A per-frame comparison of the same fields drives isWorking and
 * OnAnyChange.
 */
using Communicate;
using Projectiles;
using UniRx;
using UnityEngine;

namespace Perks
{
    public class CritChanceOnBackShootPerk : Perk<CritChanceOnBackShootPerk.Settings, PerkData>
    {
        [System.Serializable]
        public class Settings : PerkSettings
        {
            public int CritChance = 50;
            public int CritChancePerLevel = 10;
        }

        /// <summary>
        /// The last measured distances, shared by the hit handler and the per-frame check; both
        /// start at 0, which reads as not working.
        /// </summary>
        private float distanceToHit;
        private float distanceToTarget;

        public override float DescriptionValue
        {
            get => CalculateValue();
        }

        public override string Measure
        {
            get => "%";
        }

        public CritChanceOnBackShootPerk(Settings settings, PerkData data) : base(settings, data)
        {
        }

        public override void Apply(PlayerStateBehaviour player)
        {
            base.Apply(player);

            Observable.EveryUpdate()
                .Select(_ => distanceToHit > distanceToTarget)
                .DistinctUntilChanged()
                .Subscribe(x =>
                {
                    isWorking = x;
                    OnAnyChange.OnNext(this);
                })
                .AddTo(disposable);

            player.OnShoot
                .SelectManyLatest(x => x.OnHit)
                .Subscribe(x =>
                {
                    Vector3 currentPosition = (x.RawData.Owner as IDamagable).GameObject.transform.position;
                    distanceToTarget = Vector3.Distance(currentPosition, x.RawData.Target.GameObject.transform.position);
                    distanceToHit = Vector3.Distance(currentPosition, x.RawData.AttackPosition);
                    // For example, with the shooter at the origin, the target center 5 m away and
                    // the hit point 5.5 m away, 5.5 > 5, so the bonus applies.
                    if (distanceToHit > distanceToTarget)
                    {
                        x.RawData.CritChance += CalculateValue();
                    }
                })
                .AddTo(disposable);
        }

        public override void Cancel()
        {
            base.Cancel();
            disposable?.Clear();
        }

        private int CalculateValue()
        {
            // The settings are integers here; level 3 gives 50 + 10 × 2 = 70.
            return ImprovementSettings.CritChance + ImprovementSettings.CritChancePerLevel * (ImprovementSavableData.Level - 1);
        }
    }
}
