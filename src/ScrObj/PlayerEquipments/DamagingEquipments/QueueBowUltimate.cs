/*
 * Fires a stream of arrows along the current aim for an upgradable duration. Shoot ticks at the
 * ShootInterval upgrade value and creates a PlayerArrow at the owner's position on each tick. The
 * stream stops once ShootDuration has passed. Each arrow's hits go to the owner's OnSpecialHit
 * until that arrow is disposed.
 */
using System;
using System.Collections.Generic;
using Managers.Target;
using Projectiles;
using Projectiles.Arrows;
using UniRx;
using UnityEngine;
using Zenject;

namespace ScrObj.PlayerEquipments.DamagingEquipments
{
    [CreateAssetMenu(fileName = "QueueBowUltimate", menuName = "Weapon ultimates/QueueBow Ultimate")]
    public class QueueBowUltimate : WeaponUltimate
    {
        [SerializeField] private float shootDuration = 5f;
        [SerializeField] private float shootInterval = 0.1f;
        [SerializeField] private float arrowLifeTime = 2;
        [SerializeField] private Color arrowColor;

        private const string ShootIntervalId = "ShootInterval";
        private const string ShootDurationId = "ShootDuration";

        public override List<UltimateUpgradeData> UniqueDefaultDatas => new List<UltimateUpgradeData>()
        {
            new(ShootIntervalId),
            new(ShootDurationId)
        };

        public float ShootDuration => GetValue(ShootDurationId);
        
        public void Shoot(TargetManager targetManager, IFactory<Vector2, Projectile> projectileFactory,
            GameObject owner, Managers.StatsManager statsManager)
        {
            // The first arrow comes one interval after the call, so an interval of 0.1 and a
            // duration of 5 give roughly 50 arrows.
            Observable.Interval(TimeSpan.FromSeconds(GetValue(ShootIntervalId)))
                .Select(_ => projectileFactory.Create(owner.transform.position).GetComponent<PlayerArrow>())
                    .TakeUntil(Observable.Timer(TimeSpan.FromSeconds(GetValue(ShootDurationId))).First())
                    .Do(arrow =>
                    {
                        // Each arrow takes the DamageId upgrade value as its added damage.
                        arrow.DamageAdditive = GetValue(DamageId);
                        // The direction is read per arrow, so the stream follows the aim as it
                        // changes during the burst.
                        arrow.SetDirection(targetManager.Direction.Value.normalized, arrowLifeTime,
                            owner.transform.gameObject);
                        arrow.SetParticleColor(arrowColor);
                    }).SelectMany(x => x.OnHit.TakeUntil(x.OnDispose))
                .Subscribe(x =>
                {
                    var player = owner.GetComponent<PlayerStateBehaviour>();
                    if (player != null)
                    {
                        player.OnSpecialHit.OnNext(x);
                    }
                }).AddTo(disposables);
        }
    }
}
