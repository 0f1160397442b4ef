/*
 * Throws knives from the owner at a fixed interval for an upgradable length of time. Each knife
 * aims at an enemy within radius, and the enemyUnderAttack list rotates the picks so that no enemy
 * is targeted twice until all enemies in range have been. When no enemy qualifies, the knife flies
 * in a random direction. Knives may roll for extra penetration, and each knife's hits go to the
 * owner's OnSpecialHit until that knife is disposed.
 */
using Managers.Target;
using Models;
using Projectiles;
using System;
using System.Collections.Generic;
using System.Linq;
using Architecture;
using UniRx;
using UnityEngine;
using Zenject;

namespace ScrObj.PlayerEquipments.DamagingEquipments
{
    [CreateAssetMenu(fileName = "KnifeThrowUltimate", menuName = "Weapon ultimates/Knife Throw Ultimate")]
    public class KnifeThrowUltimate : WeaponUltimate
    {
        [SerializeField] private float throwInterval = 5;
        [SerializeField] private float knifeLifeTime = 2;
        [SerializeField] private float radius;
        
        [SerializeField] private int penetrationCount = 100;

        /// <summary>
        /// Enemies already targeted in the current rotation; Shoot resets the list, and GetEnemy
        /// clears it once every enemy in range is on it.
        /// </summary>
        private List<EnemyStateBehaviour> enemyUnderAttack = new List<EnemyStateBehaviour>();

        private const string ThrowingTimeId = "ThrowingTime";
        private const string PenetrationChanceId = "PenetrationChance";
        
        public override List<UltimateUpgradeData> UniqueDefaultDatas => new List<UltimateUpgradeData>()
        {
            new (ThrowingTimeId),
            new (PenetrationChanceId)
        };

        public float ThrowingTime => GetValue(ThrowingTimeId);
        public float PenetrationChance => GetValue(PenetrationChanceId);

        public void Shoot(IFactory<Vector2, Projectile> projectileFactory,
            GameObject owner)
        {
            // Resetting both the rotation and disposables first makes each call start a fresh
            // round, with only this call's subscription stored.
            enemyUnderAttack.Clear();
            disposables.Clear();
            // Interval waits one full throwInterval before the first knife, and the timer ends the
            // stream after ThrowingTime; for example, an interval of 5 and 12 seconds give knives
            // at 5 and 10 seconds.
            Observable.Interval(TimeSpan.FromSeconds(throwInterval))
                .TakeUntil(Observable.Timer(TimeSpan.FromSeconds(ThrowingTime)).First())
                .Select(_ => projectileFactory.Create(owner.transform.position).GetComponent<KnifeProjectile>())
                .Do(arrow =>
                {
                    var enemies = Physics2D
                        .OverlapCircleAll(owner.transform.position, radius,
                            LayerMask.GetMask("Enemy", "GhostEnemy"))
                        .Select(collider => collider.GetComponent<EnemyStateBehaviour>())
                        .Where(x => x != null && x.GameObject != owner && owner.activeInHierarchy).Distinct().ToArray();
                    Vector3 direction;
                    if (enemies.Length > 0)
                    {
                        var enemy = GetEnemy(enemies);
                        if (enemy != null)
                        {
                            direction = enemy.transform.position - owner.transform.position;
                        }
                        else
                        {
                            direction = GetRandomDirection();
                        }
                    }
                    else
                    {
                        direction = GetRandomDirection();
                    }

                    arrow.DamageAdditive = Damage;
                    arrow.DamageSource = DamageSource.Ultimate;
                    // Random.Range with ints excludes the upper bound and gives 1 to 100, so a
                    // PenetrationChance of 25 succeeds on 25 of 100 rolls.
                    if (UnityEngine.Random.Range(1, 101) <= PenetrationChance)
                    {
                        arrow.PenetrationCount = penetrationCount;
                    }
                    
                    arrow.SetDirection(direction, knifeLifeTime, owner.transform.gameObject);
                }).SelectMany(x => x.OnHit.TakeUntil(x.OnDispose))
                .Subscribe(x =>
                {
                    // Hits arrive here from each knife's OnHit stream, which stops at OnDispose.
                    // They reach OnSpecialHit only when the owner has a PlayerStateBehaviour.
                    var player = owner.GetComponent<PlayerStateBehaviour>();
                    if (player != null)
                    {
                        player.OnSpecialHit.OnNext(x);
                    }
                }).AddTo(disposables);
        }

        private Vector3 GetRandomDirection()
        {
            // The int overload yields whole degrees from 0 to 359. With (sin, -cos), an angle of 0
            // points down (0, -1) and an angle of 90 points right (1, 0).
            var angle = UnityEngine.Random.Range(0, 360) * Mathf.Deg2Rad;
            var direction = new Vector3(Mathf.Sin(angle), -Mathf.Cos(angle));
            return direction.normalized;
        }

        private EnemyStateBehaviour GetEnemy(EnemyStateBehaviour[] enemies)
        {
            // When every enemy in range has been targeted this round, the list is cleared so the
            // rotation starts over.
            if (enemies.All(enemyUnderAttack.Contains))
            {
                enemyUnderAttack.Clear();
            }

            return GetUniqueEnemy(enemies);
        }

        private EnemyStateBehaviour GetUniqueEnemy(EnemyStateBehaviour[] enemies)
        {
            EnemyStateBehaviour enemy = null;
            
            // With an empty list, the predicate is the enemy itself, which relies on Unity's
            // object-to-bool conversion to keep live objects. Otherwise only enemies not yet
            // targeted pass.
            var enemiesInRound = enemies.Where(x => enemyUnderAttack.IsEmpty() ? x : !enemyUnderAttack.Contains(x));
            if (!enemiesInRound.IsEmpty())
            {
                // The pick is recorded so that later throws prefer other enemies.
                enemy = enemiesInRound.GetRandomElement();
                enemyUnderAttack.Add(enemy);
            }

            return enemy;
        }
    }
}
