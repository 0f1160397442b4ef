/*
 * Runs a thrown axe that spins, flies out to a point along the throw direction and returns to its
 * owner, hitting damagables it touches. SetDirection places it on the owner, starts an endless
 * spin tween and moves it out and back at each end of frame, over twice the lifetime. It then
 * schedules Dispose for the end of that time. Start's trigger stream builds damage data from the
 * injected StatsManager and keeps a 150 ms per-target lockout in ObjectsUnderAttack. OnDespawned
 * kills tweens and clears the owner and flying state before pool reuse.
 */
using System;
using Communicate;
using DG.Tweening;
using Factories;
using Models;
using System.Collections.Generic;
using UniRx;
using UniRx.Triggers;
using Managers;
using UnityEngine;
using Zenject;

namespace Projectiles.AxeProjectile
{
    public class AxeProjectile : Projectile
    {
        /// <summary>
        /// Factory type taking a Vector2 argument, matching the Vector2 position passed to
        /// OnSpawned.
        /// </summary>
        public class Factory : ObservableFactory<Vector2, AxeProjectile> { }

        [SerializeField]
        private SpriteRenderer image;

        /// <summary>
        /// Source of the front sprite shown on the axe while it flies.
        /// </summary>
        [SerializeField] 
        private Bow weapon;
        /// <summary>
        /// Supplies RotationSpeed: one full 360 degree turn takes 1 / RotationSpeed seconds.
        /// </summary>
        [SerializeField] 
        private ThrowUltimate throwSettings;
        
        public float DamageModifier { get; set; } = 1f;
        
        public StateReactionType stateReactionType = StateReactionType.Default;

        private AudioContainer audioContainer;
        private GameObject owner;
        private StatsManager statsManager;
        private Vector3 targetPoint;
        private Vector3 throwDirection;
        private float speed;
        private Tweener returnTween;
        private float damage;
        /// <summary>
        /// Set true on spawn and false on despawn; exposed read-only through IsFlying.
        /// </summary>
        private ReactiveProperty<bool> isFlying = new(true);
        public ReadOnlyReactiveProperty<bool> IsFlying;
        /// <summary>
        /// Targets hit within the last 150 ms; the delayed subscription in Start removes each one.
        /// </summary>
        protected HashSet<IDamagable> ObjectsUnderAttack = new();

        [Inject]
        private void Init(StatsManager statsManager)
        {
            this.statsManager = statsManager;
        }

        /// <summary>
        /// IsFlying is created here, so readers must wait until Awake has run.
        /// </summary>
        private void Awake()
        {
            audioContainer = GetComponentInChildren<AudioContainer>();
            IsFlying = isFlying.ToReadOnlyReactiveProperty();
        }

        private void Start()
        {
            // Does work only while returnTween is set, moving the tween's end value to the owner's
            // current position every frame.
            Observable.EveryUpdate().Where(_ => returnTween != null).Subscribe(_ =>
            {
                returnTween.ChangeEndValue(owner.transform.position);
            }).AddTo(this);
            
            // Shared filtered stream. It drops the owner, colliders without an IDamagable,
            // non-damagable targets and targets still in the lockout set.
            IObservable<IDamagable> damagableTarget = gameObject.OnTriggerEnter2DAsObservable()
                .Where(x => x.gameObject != owner)
                .Select(collider => collider.GetComponent<IDamagable>())
                .Where(damagable => damagable != null && !ObjectsUnderAttack.Contains(damagable))
                .Where(damagable => damagable != null && damagable.IsDamagable);
            
            // This second subscription to the same stream removes each target 150 ms after its
            // hit. A target that stays in contact is hit again only after it leaves and re-enters
            // the trigger.
            damagableTarget
                .Delay(TimeSpan.FromMilliseconds(150))
                .Subscribe(damagable => ObjectsUnderAttack.Remove(damagable))
                .AddTo(this);
            
            damagableTarget.Subscribe(damagable =>
                {
                    // Added before damage so that a second entry within the window is filtered
                    // out.
                    ObjectsUnderAttack.Add(damagable);

                    var damageData = statsManager.GetDamageData(
                        color: ColorStorage.Effects.White,
                        position: transform.position,
                        damagable: damagable,
                        reactAnimationOverride:stateReactionType,
                        hitDirection:throwDirection.normalized,
                        damageSource: DamageSource.SecondarySkill);

                    // Value becomes DamageAdditive times DamageModifier, rounded to a whole
                    // number; for example, 12 times 1.25 gives 15.
                    damageData.Value = DamageAdditive;
                    damageData.Value *= DamageModifier;
                    damageData.Value = Mathf.RoundToInt(damageData.Value);

                    // owner may be null here; the null-conditional makes the owner's pre-hit and
                    // hit relays optional.
                    StateBehaviour ownerBehaviourPre = owner?.GetComponent<StateBehaviour>();
                    OnPreHit.OnNext(damageData);
                    
                    if (ownerBehaviourPre != null)
                    {
                        ownerBehaviourPre.OnPreArrowHit.OnNext(damageData);
                        ownerBehaviourPre.OnPreHit.OnNext(damageData);
                    }
                    
                    DamageResponseData damageResponseData = damagable.DealDamage(damageData);
                     
                    // Hit events need a non-null response with IsDamaged, but the hit sound plays
                    // for every contact that passed the filters.
                    if (damageResponseData != null && damageResponseData.IsDamaged)
                    {
                        if (ownerBehaviourPre != null)
                        {
                            ownerBehaviourPre.OnHit.OnNext(damageResponseData);
                        }
                        
                        OnHit.OnNext(damageResponseData);
                    }

                    audioContainer.hitAudioSource.Play();
                }).AddTo(this);
        }

        public void SetDamage(float damage)
        {
            this.damage = damage;
        }

        public override void OnSpawned(Vector2 worldPosition, IMemoryPool pool)
        {
            base.OnSpawned(worldPosition, pool);
            isFlying.Value = true;
        }

        public override void OnDespawned()
        {
            base.OnDespawned();
            // DOKill stops the spin tween started in SetDirection, which loops without end and
            // would otherwise keep running on the pooled object.
            transform.DOKill();
            targetPoint = Vector3.zero;
            transform.GetChild(0).localRotation = Quaternion.identity;
            transform.rotation = Quaternion.identity;
            owner = null;
            isFlying.Value = false;
        }
        
        public override void SetDirection(Vector3 direction, float lifeTime, GameObject owner)
        {
            if (direction == Vector3.zero)
            {
                direction = Vector3.right;
            }
            // targetPoint is taken from the spawn position before the axe is moved onto the owner.
            // The outbound leg covers the direction's length, since direction is not normalized.
            targetPoint = transform.position + direction;
            throwDirection = direction;
            this.owner = owner;
            transform.position = owner.transform.position;
            image.sprite = weapon.FrontSprite;
            // SetRelative with LocalAxisAdd adds another 360 degrees on each loop; SetLoops(-1)
            // repeats until DOKill.
            transform.DOLocalRotate(new Vector3(0f, 0f, 360f), 1f / throwSettings.RotationSpeed,
                    RotateMode.LocalAxisAdd)
                .SetRelative()
                .SetEase(Ease.Linear)
                .SetLoops(-1);
            // Progress state captured by the closure below; each SetDirection call gets its own
            // copy.
            var timeElapsed = 0f;
            var startPosition = (Vector2)transform.position;
            // The outbound and return legs each last lifeTime. With lifeTime 0.5 the axe reaches
            // targetPoint at 0.5 s and the owner at 1 s.
            float fullDuration = lifeTime * 2;

            Observable.EveryEndOfFrame().Subscribe(_ =>
            {
                if (timeElapsed < lifeTime)
                {
                    // The outbound leg eases out and the return leg eases in.
                    var t = timeElapsed / lifeTime;
                    t = MyMath.EaseOutSine(t);
                    transform.position = Vector2.Lerp(startPosition, targetPoint, t);
                }
                else if (timeElapsed < fullDuration)
                {
                    var t = (timeElapsed - lifeTime) / lifeTime;
                    t = MyMath.EaseInSine(t);
                    // The return leg lerps toward the owner's current position each frame, so it
                    // follows a moving owner.
                    transform.position = Vector2.Lerp(targetPoint, owner.transform.position, t);
                }

                // Time is added after positioning, so the first frame uses t = 0 and the axe
                // starts exactly at the owner.
                timeElapsed += Time.deltaTime;
            }).AddTo(disposable);

            Observable.Timer(TimeSpan.FromSeconds(fullDuration)).FirstOrDefault().Subscribe(_ => Dispose()).AddTo(disposable);
            audioContainer.commonAudioSource.Play();
        }
    }
}
