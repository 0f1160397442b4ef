/*
 * Keeps a pooled battering ram attached to its owner, turns it each frame to face the owner's
 * direction of travel, and damages any damagable that enters its trigger collider. OnSpawned
 * parents it to the owner and stores the damage. Start reads the owner's player component, so a
 * spawn must happen before Start runs. OnDespawned clears the owner, which halts the per-frame
 * turning.
 */
using System.Collections.Generic;
using Communicate;
using Custom;
using Managers;
using Models;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using Zenject;

namespace Projectiles.Arrows
{
    public class PlayerBatteringRam : MonoBehaviour, IPoolable<GameObject, float> 
    {
        [SerializeField] private GameObject        collider;
        private readonly List<IDamagable>          wasDamaged = new List<IDamagable>();
        private float                              explosionRadius = 1;
        private GameObject                         owner;
        [Inject] private ExplosionVFX.Pool         explosionPool;
        private float                              damage;
        
        void Start() {
            PlayerStateBehaviour stateBehavior = owner.GetComponent<PlayerStateBehaviour>();
            
            // Pairs consecutive world positions, which move with the parent. Turning -up toward
            // Previous minus Current points up along the motion, and deltas under 0.001 degrees
            // are skipped.
            Observable.EveryUpdate()
                .Where(_ => owner != null)
                .Where(_ => gameObject.activeInHierarchy)
                .Select(_   => transform.position)
                .Pairwise()
                .Subscribe(x => {
                    // 1) закрати вперёд
                    float angleDelta = Vector2.SignedAngle(
                        -transform.up, x.Previous - x.Current);
                    if (Mathf.Abs(angleDelta) >= 0.001f) {
                        Vector3 euler = transform.eulerAngles;
                        euler.z        += angleDelta;
                        transform.eulerAngles = euler;
                    }

                    // Pins the ram back onto the owner's origin each frame.
                    transform.localPosition = Vector3.zero;
                })
                .AddTo(this);

            this.collider.OnTriggerEnter2DAsObservable()
                .Where(x => x.gameObject != owner && gameObject.activeInHierarchy)
                .Select(collider =>  collider.GetComponent<IDamagable>())
                .Subscribe(damagable => {
                    if (damagable == null) {
                        return;
                    }
                    // The stat-based damage data supplies the effect and source, but its value is
                    // replaced by the damage given at spawn, and the knockback direction follows
                    // the player's input.
                    StatsManagerPlayer statsManager = stateBehavior.StatsManagerPlayer;
                    DamageData data                 = statsManager.GetDamageData(ColorStorage.Effects.White, transform.position,
                        true,
                        damagable, damageSource: DamageSource.SecondarySkill);
                    stateBehavior.AudioManagerFmod.Play(new FmodAudioData("SFX/AOE/GiftSun/Attack", stateBehavior.transform));
                    data.Value = damage;
                    data.AttackDirection = stateBehavior.PlayerInputManager.Direction.Value.normalized;
                    // The explosion effect uses a fixed radius of 1, placed at the target rather
                    // than at the ram.
                    explosionPool.Spawn(ExplosionVFX.Type.BatteringRam, damagable.GameObject.transform.position, explosionRadius);
                    damagable.DealDamage(data);
                }).AddTo(this);
        }
        
        /// <summary>
        /// Resetting both rotations makes the next spawn start from the default facing.
        /// </summary>
        public void OnDespawned() {
            transform.GetChild(0).localRotation = Quaternion.identity;
            transform.rotation = Quaternion.identity;
            owner              = null;
        }

        public void OnSpawned(GameObject owner, float damage) {
            this.damage = damage;
            transform.parent = owner.transform;
            transform.localPosition = Vector3.zero;
            this.owner              = owner;
        }

        public class Pool : MyMonoPool<GameObject, float, PlayerBatteringRam> {
        }
    }
}
