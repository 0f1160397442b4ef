/*
 * An enemy version of the spinning projectile. Each frame it follows its owner's position and
 * turns at RotationSpeed. It damages the targets it touches using the settable Damage value and
 * blocks each one from another hit for DamageInterval seconds. Unlike the player version, it takes
 * its values from its own properties and steers no aiming direction. It also has no timed end, so
 * Rotate only starts the swoosh.
 */
using System;
using System.Collections.Generic;
using Communicate;
using Factories;
using FMOD.Studio;
using Managers;
using Models;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using Zenject;
using Observable = UniRx.Observable;

namespace Projectiles.RotatedProjectile
{
    public class RotatedProjectileEnemy : Projectile
    {
        [SerializeField]
        private SpriteRenderer image;
        [SerializeField]
        private Animator swooshAnimator;
        [SerializeField]
        private UnityEngine.Collider collider;
        /// <summary>
        /// Read at each hit, so a change applies from the next target hit onward.
        /// </summary>
        public float Damage { get; set; } = 15f;
        public float DamageModifier { get; set; } = 1f;

        /// <summary>
        /// Read once in Start to build the re-hit delay, so changes made after Start do not alter
        /// it.
        /// </summary>
        public float DamageInterval { get; set; } = 0.5f;
        
        /// <summary>
        /// Degrees per second, applied each frame; the default of 0.5 takes 720 seconds for one
        /// full turn.
        /// </summary>
        public float RotationSpeed { get; set; } = 0.5f;
        
        
        public StateReactionType stateReactionType = StateReactionType.NonStopping;
        private bool isPerforming = true;

        protected HashSet<IDamagable> ObjectsUnderAttack = new HashSet<IDamagable>();

        public bool IsPerforming => isPerforming;

        private GameObject owner;
        private AudioManagerFmod audioManager;
        private EnemyStateBehaviour stateBehaviour;
        
        private EventInstance rotationSound;

        [Inject]
        private void Init(AudioManagerFmod audioManager)
        {
            this.audioManager = audioManager;
        }

        private void Start()
        {
            var damagableObservable = gameObject.OnTriggerEnter2DAsObservable().
                Where(x => x.gameObject != owner).Select(collider => collider.GetComponent<IDamagable>()).
                Where(damagable => damagable != null && !ObjectsUnderAttack.Contains(damagable)).
                Where(damagable => damagable != null && damagable.IsDamagable);

            // Subscribed before the damage handler, so it sees the target before the target is
            // added. After DamageInterval seconds it frees the target for a later trigger entry.
            damagableObservable.
                Delay(TimeSpan.FromSeconds(DamageInterval)).
                Subscribe(damagable => ObjectsUnderAttack.Remove(damagable)).
                AddTo(this);


            damagableObservable.
                Subscribe(damagable =>
                {
                    if (damagable is IronTrap) return;
                    
                    ObjectsUnderAttack.Add(damagable);

                    // Points from the owner to the target and is normalized when passed to
                    // DamageData. The owner must be set here, since it is dereferenced.
                    var direction = (damagable.GameObject.transform.position - owner.transform.position);

                    var damageData = new DamageData(Damage, 0, 0,
                        ColorStorage.Effects.White,
                        transform.position, true, damagable, stateBehaviour, stateReactionType, direction.normalized);
                    var ownerState = owner?.GetComponent<StateBehaviour>();
                    if (ownerState != null)
                        ownerState.OnPreHit.OnNext(damageData);

                    var response = damagable.DealDamage(damageData);
                    if (response.IsDamaged)
                        OnHit.OnNext(response);
                }).
                AddTo(this);

            // Active only while the object is enabled, owned and performing. Disposing the
            // subscription stops the rotation sound with a fade-out.
            Observable.EveryUpdate().Where(_ => gameObject.activeInHierarchy && owner != null && isPerforming)
                .DoOnCancel(() => { rotationSound.stop(STOP_MODE.ALLOWFADEOUT); })
                .Subscribe(_ =>
                {
                    RotatePlayer();
                    transform.Rotate(
                        Vector3.forward * (RotationSpeed * Time.deltaTime));
                }).AddTo(this);
        }

        public override void OnSpawned(Vector2 worldPosition, IMemoryPool pool)
        {
            base.OnSpawned(worldPosition, pool);
            isPerforming = true;
            rotationSound = audioManager.Play(new FmodAudioData("Actors/Players/RotateUltimate", transform));
        }

        public override void OnDespawned()
        {
            base.OnDespawned();
            // Resets rotations and clears the owner so a pooled instance restarts from identity
            // rotation with no owner.
            transform.GetChild(0).localRotation = Quaternion.identity;
            transform.rotation = Quaternion.identity;
            owner = null;
            isPerforming = false;
        }

        private void OnDisable()
        {
            rotationSound.stop(STOP_MODE.ALLOWFADEOUT);
            rotationSound.release();
        }

        public void Rotate()
        {
            swooshAnimator.gameObject.SetActive(true);
            swooshAnimator.Play(Animator.StringToHash("StartSpin"));
        }

        public override void SetDirection(Vector3 direction, float lifeTime, GameObject owner)
        {
            this.owner = owner;
        }

        private void RotatePlayer()
        {
            // Only the position follows the owner; the spin comes from transform.Rotate in the
            // update loop.
            transform.position = owner.transform.position;
        }

        public class Factory : ObservableFactory<Vector2, RotatedProjectileEnemy>
        {
        }
    }
}
