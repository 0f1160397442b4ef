/*
 * Pooled ultimate projectile launched from its owner's position along a direction and pushed by
 * force every physics step while that direction is nonzero. Its trigger collider damages each
 * damagable at most once per spawn, adds the owner player's crit chance, and reports each hit
 * through the player's special-hit stream. OnSpawned sets direction, size, sounds and sprite
 * rotation, and OnDespawned zeroes the direction so the force stops. The pool reads its LifeTime
 * from this class.
 */
using System.Collections.Generic;
using Communicate;
using Custom;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using Zenject;
using Models;
using Managers;
using ScrObj.PlayerEquipments.DamagingEquipments;

namespace Projectiles.Arrows {
    public class PowerShotArrow : MonoBehaviour, IPoolable<Vector2, GameObject, PowerShotUltimate,
                                              float> {
        [SerializeField] Transform     particle;
        [SerializeField] GameObject    collider;
        Rigidbody2D                    rb;
        AudioContainer                 audioContainer;
        GameObject                     owner;
        PowerShotUltimate              powerShotUltimate;
        Vector3                        targetDirection;
        List<IDamagable>               wasDamaged = new List<IDamagable>();
        AudioManagerFmod               audioManager;
        private Transform gfx;

        static float                    LifeTime = 0.8f;

        /// <summary>
        /// Zenject calls this injected method, which caches the rigidbody and the child named "GFX"
        /// used in hit directions.
        /// </summary>
        [Inject]
        void Init(ArrowParticles.Factory particlesFactory, AudioManagerFmod audioManager) {
            rb             = GetComponent<Rigidbody2D>();
            audioContainer = GetComponentInChildren<AudioContainer>();
            this.audioManager = audioManager;
            gfx = transform.Find("GFX");
        }

        void Start() {
            // Force is added every fixed step rather than once, so the arrow keeps accelerating
            // along the direction, scaled by the ultimate's ArrowSpeed.
            Observable.EveryFixedUpdate()
                .Where(_ => targetDirection != Vector3.zero)
                .Subscribe(_ => { rb.AddForce(targetDirection * powerShotUltimate.ArrowSpeed); })
                .AddTo(this);

            this.collider.OnTriggerEnter2DAsObservable()
                .Where(x => x.gameObject != owner && gameObject.activeInHierarchy)
                .Select(collider =>  collider.GetComponent<IDamagable>())
                .Subscribe(damagable => {
                    if (damagable == null) {
                        return;
                    }
                    // wasDamaged is cleared in OnSpawned, so one target takes at most one hit per
                    // flight.
                    if(!wasDamaged.Contains(damagable)) {
                        PlayerStateBehaviour player       = owner.GetComponent<PlayerStateBehaviour>();
                        float                critChance   = 0f;
                        // An owner without a player component still deals damage, just with no
                        // extra crit chance and no hit notification.
                        if(player != null) {
                            critChance = player.StatsManagerPlayer.CritChance.Value;
                        }
                        DamageData data       = powerShotUltimate.GetDamageData(
                            ColorStorage.Effects.White, transform.position, true,
                            damagable,          DamageSource.Ultimate);
                        data.CritChance += critChance;
                        // The direction from arrow to target is shifted one unit against the GFX
                        // right axis, then normalized. A target 2 units to the right with GFX
                        // right (1,0) gives (2,0) + (-1,0) = (1,0).
                        data.AttackDirection = damagable.GameObject.transform.position - transform.position + gfx.transform.right * -1;
                        data.AttackDirection = data.AttackDirection.normalized;
                        DamageResponseData responseData = damagable.DealDamage(data);
                        wasDamaged.Add(damagable);
                        if(player != null) {
                            player.OnSpecialHit.OnNext(responseData);
                        }
                    }
                }).AddTo(this);
        }

        public void OnDespawned() {
            targetDirection = Vector3.zero;
            transform.GetChild(0).localRotation = Quaternion.identity;
            transform.rotation = Quaternion.identity;
            owner      = null;
        }

        public void OnSpawned(Vector2 direction, GameObject owner,
                              PowerShotUltimate ultimate,
                              float size) {
            wasDamaged.Clear();
            this.powerShotUltimate = ultimate;
            targetDirection          = direction;
            transform.position       = owner.transform.position;
            this.owner               = owner;
            // Size stretches only the collider's local y but scales the particles on all three
            // axes.
            collider.transform.localScale = new Vector3(1, size, 1f);
            particle.localScale = new Vector3(size, size, size);
            audioManager.Play(audioManager.Play(new FmodAudioData("Actors/Players/Classes/Miner/Shoot", transform)));
            audioManager.Play(new FmodAudioData("Actors/Players/Classes/Miner/Fly", transform));

            // Atan2 gives the heading in degrees, so direction (0,1) gives 90, which is applied to
            // the first child about the z axis.
            float angle = Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg;
            transform.GetChild(0).localRotation =
                Quaternion.AngleAxis(angle, Vector3.forward);
        }

        public class Pool : MyMonoPool<Vector2, GameObject, PowerShotUltimate, float,
                                       PowerShotArrow> {
            /// <summary>
            /// A single lifetime of 0.8 seconds, shared by every arrow.
            /// </summary>
            public override float LifeTime => PowerShotArrow.LifeTime;
        }
    }
}
