/*
 * A pooled spinning weapon for the player's rotate ultimate. Once SetDirection gives it an owner
 * and Rotate loads the ultimate, a per-frame loop turns it, keeps it on the owner and points the
 * target manager's direction along its angle. Each valid target it touches is damaged and then
 * blocked from another hit for the damage interval. After the ultimate's duration, the end swoosh
 * plays and the projectile disposes itself. Spawn and despawn start the looping sound and reset
 * rotation for reuse.
 */
using System;
using System.Collections.Generic;
using Communicate;
using DG.Tweening;
using Factories;
using FMOD.Studio;
using Managers;
using Managers.Target;
using Models;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using Zenject;
using Observable = UniRx.Observable;
using ScrObj.PlayerEquipments.DamagingEquipments;

namespace Projectiles.RotatedProjectile
{
    public class RotatedProjectile : Projectile
    {
        private AudioContainer audioContainer;
        [SerializeField]
        private SpriteRenderer image;
        [SerializeField]
        private Animator swooshAnimator;
        [SerializeField]
        private UnityEngine.Collider collider;
        private GameObject owner;
        private StatsManager statsManager;
        private TargetManager targetManager;
        private AudioManagerFmod audioManager;
        private PlayerStateBehaviour player;

        /// <summary>
        /// Write-only. Rotate reads FrontSprite from this weapon, so it must be set before Rotate
        /// is called.
        /// </summary>
        public ScrObj.PlayerEquipments.DamagingEquipments.Weapon Weapon
        {
            set => weapon = value;
        }

        public float DamageModifier { get; set; } = 1f;
        public StateReactionType stateReactionType = StateReactionType.NonStopping;
        private bool isPerforming = true;
        private ScrObj.PlayerEquipments.DamagingEquipments.Weapon weapon;

        /// <summary>
        /// Holds targets hit within the last damage interval; new trigger entries from these
        /// targets are ignored.
        /// </summary>
        protected HashSet<IDamagable> ObjectsUnderAttack = new HashSet<IDamagable>();

        public bool IsPerforming => isPerforming;

        private RotateUltimate rotateUltimate;

        private EventInstance rotationSound;

        [Inject]
        private void Init(StatsManager statsManager, TargetManager targetManager, AudioManagerFmod audioManager,
            PlayerStateBehaviour player)
        {
            this.statsManager = statsManager;
            this.targetManager = targetManager;
            this.audioManager = audioManager;
            this.player = player;
        }

        private void Awake()
        {
            audioContainer = GetComponentInChildren<AudioContainer>();
        }

        private void Start()
        {
            // Both subscriptions below share this chain and each runs it separately on every
            // trigger entry. The chain excludes the owner, objects without an IDamagable, targets
            // still in ObjectsUnderAttack and targets not currently damagable.
            var damagableObservable = gameObject.OnTriggerEnter2DAsObservable().
                Where(x => x.gameObject != owner).Select(collider => collider.GetComponent<IDamagable>()).
                Where(damagable => damagable != null && !ObjectsUnderAttack.Contains(damagable)).
                Where(damagable => damagable != null && damagable.IsDamagable);

            // Subscribed before the damage handler, so on the same entry it passes the filter
            // before the target is added; it then removes the target after DamageInterval seconds.
            // With an interval of 0.5, a target hit at 0 s that re-enters at 0.3 s is ignored, but
            // re-entering at 0.6 s hits again. The interval is read once here, so rotateUltimate
            // must already be assigned.
            damagableObservable.
                Delay(TimeSpan.FromSeconds(rotateUltimate.DamageInterval)).
                Subscribe(damagable => ObjectsUnderAttack.Remove(damagable)).
                AddTo(this);


            damagableObservable.
                Subscribe(damagable =>
                {
                    if (damagable is IronTrap) return;
                    ObjectsUnderAttack.Add(damagable);


                    DamageData damageData =
                        statsManager.GetDamageData(ColorStorage.Effects.White, transform.position, true, damagable,
                            stateReactionType, (damagable.GameObject.transform.position - owner.transform.position).normalized,
                            DamageSource.Ultimate);

                    // The value from GetDamageData is replaced by the ultimate's current Damage on
                    // each hit.
                    damageData.Value =
                        rotateUltimate.Damage;

                    var stateBehaviour = owner?.GetComponent<StateBehaviour>();
                    if (stateBehaviour != null)
                        stateBehaviour.OnPreHit.OnNext(damageData);

                    var response = damagable.DealDamage(damageData);

                    if (response.IsDamaged)
                        OnHit.OnNext(response);

                    // Fires whenever the owner has a StateBehaviour, whether or not the target was
                    // damaged.
                    if (stateBehaviour != null)
                        player.OnSpecialHit.OnNext(response);

                    audioContainer.hitAudioSource.Play();
                }).
                AddTo(this);

            // Runs only while the object is active, owned and performing, and disposing the
            // subscription stops the rotation sound with a fade-out. RotationSpeed is in degrees
            // per second, so 360 gives one turn per second.
            Observable.EveryUpdate().Where(_ => gameObject.activeInHierarchy && owner != null && isPerforming)
                .DoOnCancel(() => { rotationSound.stop(STOP_MODE.ALLOWFADEOUT); })
                .Subscribe(_ =>
                {
                    RotatePlayer();
                    transform.Rotate(
                        Vector3.forward * (rotateUltimate.RotationSpeed * Time.deltaTime));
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
            // Resets the first child and the root to no rotation so the next spawn starts from the
            // same angle. The object needs at least one child for this.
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
            // The cast gives null for any other ultimate type. In that case the swoosh starts, but
            // no timed end or Dispose is scheduled.
            rotateUltimate = player.UltimateManager.WeaponUltimate as RotateUltimate;

            image.sprite = weapon.FrontSprite;

            swooshAnimator.gameObject.SetActive(true);
            swooshAnimator.Play(Animator.StringToHash("StartSpin"));

            var endSwooshName = "EndSpin";

            // After Duration seconds the end animation plays. After the length
            // MyAnimator.GetDuration reports for that animation, the swoosh is hidden and the
            // projectile disposes itself.
            if (rotateUltimate != null)
                Observable.
                    Timer(TimeSpan.FromSeconds(rotateUltimate.Duration)).
                    Do(_ =>
                    {
                        if (swooshAnimator != null)
                            swooshAnimator.Play(Animator.StringToHash(endSwooshName));
                    }).
                    Delay(TimeSpan.FromSeconds(MyAnimator.GetDuration(swooshAnimator, endSwooshName))).
                    First().
                    Subscribe(_ =>
                    {
                        if (swooshAnimator != null)
                            swooshAnimator.gameObject.SetActive(false);

                        Dispose();
                    }).
                    AddTo(disposable);
        }

        /// <summary>
        /// Only the owner is stored, because the update loop follows the owner and the ultimate's
        /// timer ends the spin.
        /// </summary>
        public override void SetDirection(Vector3 direction, float lifeTime, GameObject owner)
        {
            this.owner = owner;
        }

        private void RotatePlayer()
        {
            // Rotates Vector2.up by the current z angle; at 90 degrees the target direction
            // becomes (-1, 0).
            targetManager.Direction.Value =
                Quaternion.Euler(0f, 0f, transform.localEulerAngles.z) * Vector2.up;

            transform.position = owner.transform.position;
        }

        public class Factory : ObservableFactory<Vector2, RotatedProjectile>
        {
        }
    }
}
