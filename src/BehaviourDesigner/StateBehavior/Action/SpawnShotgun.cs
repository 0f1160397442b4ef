/*
 * Fires a fan of bullets from the shared position toward the boss's target, one bullet every
 * bulletsInteval seconds. OnStart plays the shot sound and builds a centre bullet plus
 * sideBulletCount pairs spread angleBetweenBullets degrees apart. It sorts them by angle so they
 * fire as a sweep, then hands the list to a UniRx interval timer that spawns and removes them in
 * order. The sweep direction may change at random between starts.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Actors.Enemies.Bosses;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using BehaviourDesigner.StateBehavior.Action;
using Models;
using UniRx;
using UnityEngine;
using Zenject;

namespace BehaviourDesigner.StateBehavior.Action
{
    [TaskCategory("_Actors/FinalBoss")]
    public class SpawnShotgun : global::BehaviorDesigner.Runtime.Tasks.Action
    {
        [SerializeField]
        private float angleBetweenBullets = 20;
        [SerializeField]
        [Header("Кол-во пуль = 1 + bulletCount * 2")]
        private float sideBulletCount = 2;
        [SerializeField]
        private float angleFix = -90;
        [SerializeField]
        private float bulletsInteval = 0.4f;
        
        [SerializeField]
        private SharedTransform position;
        [SerializeField]
        private SharedInt shootedCount;
        [SerializeField]
        private SharedContainer currentDiContainer;
        [SerializeField]
        private FinalBoss finalBoss;

        private ShotGunBullet.Pool pool;
        private List<SpawnSettings> bullets = new List<SpawnSettings>();
        private bool isInverse;

        public override void OnAwake()
        {
            pool = currentDiContainer.Value.Resolve<ShotGunBullet.Pool>();
        }
        public override void OnStart()
        {
            bullets?.Clear();
            var direction = (finalBoss.Target.Value.transform.position - position.Value.position).normalized;
            finalBoss.AudioManagerFmod.Play(
                new FmodAudioData("Actors/Enemies/FinalBoss/ShotgunShoot", position.Value, null, 0f, true, true));

            // Atan2 takes (x, y) here, and angleFix -90 makes the side formula (cos a, -sin a)
            // match the aim: a target straight up, (0,1), gives 0 - 90 = -90 degrees, and cos and
            // -sin of -90 degrees give (0,1) again.
            float atan2 = Mathf.Atan2(direction.x, direction.y) * Mathf.Rad2Deg + angleFix;
            bullets.Add(new SpawnSettings(direction, atan2 * Mathf.Deg2Rad));
            // The float bound lets i run up to sideBulletCount; with 2 and 20 degrees the fan is
            // centre, ±20 and ±40, five bullets in all.
            for (var i = 1; i < sideBulletCount + 1; i++)
            {
                var asd = atan2 + angleBetweenBullets * i;
                asd = asd * Mathf.Deg2Rad;
                var asd1 = atan2 - angleBetweenBullets * i;
                asd1 = asd1 * Mathf.Deg2Rad;

                var d = new Vector3(Mathf.Cos(asd), -Mathf.Sin(asd)).normalized;
                var d1 = new Vector3(Mathf.Cos(asd1), -Mathf.Sin(asd1)).normalized;
                bullets.Add(new SpawnSettings(d, asd));
                bullets.Add(new SpawnSettings(d1, asd1));
            }

            // Sorting by angle makes the shots sweep across the fan, ascending or descending
            // according to isInverse.
            bullets = isInverse
                ? bullets.OrderByDescending(x => x.Angle).ToList()
                : bullets.OrderBy(x => x.Angle).ToList();
            
            // The flip comes after sorting, so it only changes the order of the next start's fan.
            if (UnityEngine.Random.value > 0.5f)
            {
                isInverse = !isInverse;
            }
            // Observable.Interval emits first after one period and then once per period; each tick
            // spawns the current first bullet and removes it, and Take stops after as many ticks
            // as there are bullets.
            Observable.Interval(TimeSpan.FromSeconds(bulletsInteval))
                .Take(bullets.Count)
                .Select(index => bullets.First())
                .Subscribe(x => { pool.Spawn(position.Value.position, x.Direction, gameObject); bullets.Remove(x); });
            shootedCount.Value++;
            base.OnStart();
        }

        /// <summary>
        /// Pairs a bullet's direction with its angle in radians, the angle serving as the sort key.
        /// </summary>
        public struct SpawnSettings
        {
            public Vector3 Direction;
            public float Angle;

            public SpawnSettings(Vector3 direction, float angle)
            {
                Direction = direction;
                Angle = angle;
            }
        }
    }
}
