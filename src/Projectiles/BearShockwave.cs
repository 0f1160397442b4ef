/*
 * Spawns a pooled shockwave that scatters EarthSplash hazards and damages and stuns the players
 * those splashes report. OnSpawned stores the owner, start time and travel vector, then picks one
 * of two patterns. The far wave travels and drops rows of splashes at throttled intervals until
 * its lifetime ends. The close wave places a ring of splashes all at once. Every splash gets
 * DealDamage as its callback, and the shared wasHit list keeps each player from being hit more
 * than once until OnDespawned clears it.
 */
using Custom;
using FMODUnity;
using UnityEngine;
using UniRx;
using Zenject;
using System.Collections.Generic;
using global::Models;

namespace Projectiles
{
    public class BearShockwave : MonoBehaviour, IPoolable<Vector3, Vector3, GameObject, ShockWaveType>
    {
        /// <summary>
        /// Minimum seconds between two splash rows of the far wave, enforced by ThrottleFirst.
        /// </summary>
        [SerializeField]
        private float frequency = 0.3f;
        [SerializeField]
        private float lifeTime = 2f;
        [SerializeField]
        private float size = 2f;
        [SerializeField]
        private int splashCount = 2;

        [SerializeField]
        private float speed = 3f;
        [SerializeField]
        private float damage = 20f;
        [SerializeField]
        private float stunForce = 1f;
        [SerializeField]
        private float stunDuration = 2f;

        [SerializeField]
        private float shakeCloseEarthSplashRadius = 2f;

        [SerializeField]
        private float randomEarthSplashModifier = 0.5f;
        [SerializeField]
        private int earthSplashCount = 3;



        [Inject]
        private EarthSplash.Pool earthSplashPool;

        private GameObject owner;
        private float startTime;
        private Vector2 targetDirection;
        /// <summary>
        /// Filled only after a damaging hit, so a player whose hit did not register can still be
        /// hit by a later splash.
        /// </summary>
        private readonly List<PlayerStateBehaviour> wasHit = new();
        private ShockWaveType shockWaveType;

        public void OnDespawned()
        {
            transform.GetChild(0).localRotation = Quaternion.identity;
            transform.rotation = Quaternion.identity;
            owner = null;
            wasHit.Clear();
        }

        private void ThrowFarShockWave()
        {
            // Each frame within lifeTime of startTime, the wave moves along the normalized
            // direction. ThrottleFirst then lets at most one frame per frequency seconds drop a
            // row, and TakeWhile completes the stream once the lifetime passes.
            Observable.EveryUpdate()
                   .TakeWhile(_ => Time.time <= startTime + lifeTime)
                   .Do(_ =>
                   {
                       transform.position += (Vector3)targetDirection.normalized * speed * Time.deltaTime;
                   })
                  .ThrottleFirst(System.TimeSpan.FromSeconds(frequency))
                  .Subscribe(_ =>
                  {
                      // Builds a unit vector perpendicular to travel, so the row lies across the
                      // path. For targetDirection (1,0) the angle is -180°, which gives direction
                      // (0,1).
                      float angle = (Mathf.Atan2(targetDirection.y, targetDirection.x) * Mathf.Rad2Deg - 180) * Mathf.Deg2Rad;
                      Vector3 direction = new(Mathf.Sin(angle), -Mathf.Cos(angle));

                      float splash = size / splashCount;
                      float maxOffset = size / 2;
                      // Offsets step from -maxOffset up to, but not including, maxOffset. With
                      // size 2 and splashCount 2 the offsets are -1 and 0, so each row has two
                      // splashes.
                      for (float offset = -maxOffset; offset < maxOffset; offset += splash)
                      {
                          earthSplashPool.Spawn(transform.position + RandomInCircle(1) + direction * offset, owner, DealDamage);
                      }
                  })
                .AddTo(this);
        }

        private void ThrowCloseShockWave()
        {

            float angleStep = 24;

            List<Vector2> vectors = new();

            // Angles from 0 to 360 inclusive in 24° steps give 16 points, and 0 and 360 land on
            // the same spot.
            for (int angle = 0; angle <= 360; angle += (int)angleStep)
            {
                float angleRad = angle * Mathf.Deg2Rad;
                Vector2 direction = new(Mathf.Sin(angleRad), -Mathf.Cos(angleRad));
                vectors.Add(direction * shakeCloseEarthSplashRadius);
            }


            foreach (Vector2 direction in vectors)
            {
                for (int i = 0; i < earthSplashCount; i++)
                {
                    // Each ring point gets earthSplashCount splashes, jittered inside a circle of
                    // radius randomEarthSplashModifier; with the defaults that is 16 × 3 = 48
                    // spawns. This path passes the shockwave's own GameObject as the splash owner.
                    Vector2 offset = (Vector2)transform.position + direction + Random.insideUnitCircle * randomEarthSplashModifier;
                    earthSplashPool.Spawn(offset, gameObject, DealDamage);
                }
            }
        }
        public void OnSpawned(Vector3 position, Vector3 target, GameObject owner, ShockWaveType shockWaveType)
        {
            transform.position = position;
            this.owner = owner;
            targetDirection = target - position;
            startTime = Time.time;

            if (shockWaveType == ShockWaveType.Far)
            {
                ThrowFarShockWave();
            }
            else
            {
                ThrowCloseShockWave();
            }
        }

        private void DealDamage(PlayerStateBehaviour player)
        {
            if (wasHit.Contains(player))
            {
                return;
            }

            DamageData damageData = new(
                value: damage,
                critChance: 0,
                critMultiplier: 0,
                color: Color.white,
                attackPosition: transform.position,
                isInterrupt: true,
                target: null,
                owner: null,
                StateReactionType.Default,
                default,
                false
                );

            // Rounds to a whole number, e.g. 20.4 becomes 20.
            damageData.Value = (float)System.Math.Round(damageData.Value);

            DamageResponseData response = player.DealDamage(damageData);

            // Only a hit the player reports as damaging leads to the stun and to recording the
            // player in wasHit.
            if (!response.IsDamaged)
            {
                return;
            }

            player.GetBehaviorManager()?.Stun(
                transform,
                stunForce,
                stunDuration,
                new FmodAudioData[]
                {
                    new FmodAudioData("SFX/ShieldBlock", player.transform, null),
                    new FmodAudioData("SFX/ShieldStun", player.transform, null)
                });
            wasHit.Add(player);
        }

        private Vector3 RandomInCircle(float radius)
        {
            // x and y are each drawn from 0 to radius, so the jitter falls in a square on the
            // positive side of both axes, not in a circle.
            float x = Random.Range(0f, radius);
            float y = Random.Range(0f, radius);

            return new Vector2(x, y);
        }

        public class Pool : MyMonoPool<Vector3, Vector3, GameObject, ShockWaveType, BearShockwave>
        {
        }
    }
}
