/*
 * Drives the swamp boss tail: it places and faces the tail for an attack, arms one directional
 * collider at a time to hurt what it hits, takes damage through the communicate interface and runs
 * the death sequence. Init stores the injected services, and Awake builds the collision and
 * hit-flash subscriptions from the statsManager and resourcesManager that injection must already
 * have supplied. Each Set*Collider call enables one collider and clears objectsUnderAttack, so an
 * object is struck at most once per armed direction until AttackEnd turns them all off. Every
 * TryToDie variant returns while health is above zero and otherwise sets animations before calling
 * Die.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Analytics;
using Architecture;
using Communicate;
using Custom;
using DG.Tweening;
using Effects.Base;
using Factories;
using Managers;
using Managers.MapGraphManagers;
using Models;
using Projectiles;
using ScrObj;
using BehaviorDesigner.Runtime;
using TelraRix;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using Zenject;
using Sequence = DG.Tweening.Sequence;

namespace Enemies.Bosses.SwampBoss
{
    [RequireComponent(typeof(SpriteRenderer))]
    public class SmawpBossTail : UnityEngine.MonoBehaviour, ICommunicate, IDamagable
    {
        [SerializeField] private CameraManager cameraManager;
        [SerializeField] private Transform container;
        [SerializeField] private Animator animator;
        [SerializeField] private Animator headAnimator;
        [SerializeField] private SpriteRenderer headRenderer;
        [SerializeField] private Collider2D mainCollider;
        [SerializeField] private Collider2D colliderUp;
        [SerializeField] private Collider2D colliderDown;
        [SerializeField] private Collider2D colliderRight;
        [SerializeField] private Collider2D colliderLeft;
        [SerializeField] private Transform wavePointUp;
        [SerializeField] private Transform wavePointDown;
        [SerializeField] private Transform wavePointRight;
        [SerializeField] private Transform wavePointLeft;
        [SerializeField] private GameObject underwater;
        [SerializeField] private BehaviorTree behaviorTree;
        [SerializeField] private SwampBossTargetGroupManager targetGroupManager;
        
        [SerializeField] private float timeBeforeHiding = 4f;
        [SerializeField] private float damage = 80f;

        /// <summary>
        /// Subtracted straight from health each time a projectile touches an enabled attack
        /// collider, whether or not isAttacking is set.
        /// </summary>
        [SerializeField] private float additionalDamageFromProjectiles = 60f;

        [SerializeField] private string moveXAnimationProperty = "MoveX";
        [SerializeField] private string moveYAnimationProperty = "MoveY";
        [SerializeField] private string attackEndAnimationTrigger = "AttackEnd";
        [SerializeField] private string hideAnimationTrigger = "Hide";
        [SerializeField] private string startAnimationTrigger = "Start";
        [SerializeField] private string isEnabledAnimationBool = "IsEnabled";
        
        /// <summary>
        /// Hashed trigger names used on headAnimator rather than on the tail animator.
        /// </summary>
        private static readonly int Death = Animator.StringToHash("Death");
        private static readonly int HeadHide = Animator.StringToHash("Hide");
        private static readonly int AfterDeath = Animator.StringToHash("AfterDeath");

        private const float containerOffset = 0.5f;
        
        /// <summary>
        /// Emits once for each Die call, after the behavior tree is disabled and before the
        /// colliders are switched off.
        /// </summary>
        public Subject<Unit> OnDie = new();
        
        public SpriteRenderer SpriteRenderer { get; private set; }
        /// <summary>
        /// Half of maximum health, e.g. a max of 1000 gives 500.
        /// </summary>
        public float HalfHealth => statsManager.Health.MaxValue.Value / 2f;
        
        /// <summary>
        /// Gates damage to StateBehaviour targets in the collision handler; SetToPoint sets it and
        /// DeactivateAttacking clears it.
        /// </summary>
        private bool isAttacking = true;
        
        private IEnumerable<LocationExit> exitPrefabs;

        private StatsManager statsManager;
        private PlayerStateBehaviour player;
        private GameObjectFactory gameObjectFactory;
        private Teleport teleport;
        private SoundWave soundWave;
        private AudioManagerFmod audioManager;
        private ResourcesManager resourcesManager;
        private EffectManager effectManager;
        private GameManager gameManager;
        
        /// <summary>
        /// Objects already struck by the currently armed colliders; the collision stream filters
        /// them out, and each Set*Collider call clears the set.
        /// </summary>
        private readonly HashSet<GameObject> objectsUnderAttack = new();

        /// <summary>
        /// The hit-flash material is renamed to this so RemoveColorMaterial can find it by
        /// substring.
        /// </summary>
        private string materialName = "Damage Material";
        private UnityEngine.Color materialColor => new UnityEngine.Color(1, 1, 1, 0.75f);

        /// <summary>
        /// Holds the facing subscriptions from SetAttackDirection so the next call can cancel them.
        /// </summary>
        private UniRx.CompositeDisposable disposable = new();

        [Inject]
        private void Init(
            StatsManager statsManager,
            PlayerStateBehaviour player, 
            GameObjectFactory gameObjectFactory,
            Teleport teleport, 
            MapGraphManager mapGraphManager,
            SoundWave soundWave,
            AudioManagerFmod audioManager,
            ResourcesManager resourcesManager,
            EffectManager effectManager,
            GameManager gameManager)
        {
            this.audioManager = audioManager;
            this.statsManager = statsManager;
            this.gameObjectFactory = gameObjectFactory;
            this.player = player;
            this.soundWave = soundWave;
            this.resourcesManager = resourcesManager;
            this.effectManager = effectManager;
            this.gameManager = gameManager;
            
            // Only the first map generation is handled: its exits are stored and deactivated.
            mapGraphManager.OnGenerated.First()
                .Subscribe(_ =>
                {
                    exitPrefabs = mapGraphManager.ExitPrefabs;
                    
                    exitPrefabs.ForEach(x => x.gameObject.SetActive(false));
                });
        }

        private void Start()
        {
            #region ToTail
            
            effectManager.EffectDict.ObserveAdd().Subscribe(_ =>
            {
                // On any effect added, a renderer with at most two materials copies the head
                // renderer's materials so the tail shows the same effect layers.
                if (SpriteRenderer.materials.Length <= 2)
                {
                    SpriteRenderer.materials = headRenderer.materials;
                }
            }).AddTo(this);
            
            effectManager.EffectDict.ObserveRemove().Subscribe(_ =>
            {
                // Any effect removal keeps only the first material, which also drops any hit-flash
                // material in place at that moment.
                SpriteRenderer.materials = SpriteRenderer.materials.Take(1).ToArray();
            }).AddTo(this);
            
            
            // One second after Start every LocationExit in the scene is found and deactivated,
            // replacing the set stored from map generation.
            Observable.Timer(TimeSpan.FromSeconds(1)).Subscribe(_ =>
            {
                exitPrefabs = FindObjectsOfType<LocationExit>();
                    
                exitPrefabs.ForEach(x => x.gameObject.SetActive(false));
            }).AddTo(this);
            
            #endregion
        }

        public void SetToPoint(Vector2 tailPoint)
        {
            container.position = tailPoint;
            // Offsets the container by half a unit on both axes and sets z to 0, e.g. point (3, 4)
            // ends at (3.5, 4.5, 0).
            container.transform.position = new Vector3(container.transform.position.x + 0.5f, container.transform.position.y + 0.5f);

            isAttacking = true;
        }
        
        public void SetAttackDirection(Transform target, Vector3 tailPosition)
        {
            // Cancels the previous facing loop so two calls never fight over the container's
            // scale.
            disposable?.Dispose();
            disposable = new CompositeDisposable();
            
            // The timer disposes the whole composite, itself included, so facing updates stop two
            // seconds after the call.
            Observable.Timer(TimeSpan.FromSeconds(2)).Subscribe(_ => { disposable?.Dispose();}).AddTo(disposable);

            Observable.Interval(TimeSpan.FromSeconds(0.1f)).Subscribe(_ =>
            {
                // Only the x sign matters: with the target at x 2 and the tail at x 5 the result
                // is -1 and the container is mirrored. The tail position is fixed per call while
                // the target is re-read each tick.
                var suffix = (target.position - tailPosition).normalized.x >= 0 ? 1 : -1;
                var localScale = container.localScale;
                container.localScale = new Vector3(suffix, localScale.y, localScale.z);
                
                animator.SetFloat(moveXAnimationProperty, suffix);
                animator.SetFloat(moveYAnimationProperty, 0);
            }).AddTo(disposable);
        }

        /// <summary>
        /// Ends player damage from the tail; projectile hits still lower health because that branch
        /// ignores isAttacking.
        /// </summary>
        public void DeactivateAttacking()
        {
            isAttacking = false;

            cameraManager.Shake(7, 1.5f);
            
            audioManager.Play(new FmodAudioData("Actors/Enemies/SwampBoss/TailHit", transform));
        }

        public void TryToDieUnderWater()
        {
            // Health of exactly zero counts as dead here, as in every TryToDie variant.
            if (statsManager.Health.ObservableValue.Value > 0) return;
            
            headAnimator.SetTrigger(Death);
            underwater.SetActive(false);

            Die();
        }

        public void TryToDieSurface()
        {
            if (statsManager.Health.ObservableValue.Value > 0) return;
            
            underwater.SetActive(false);
            headAnimator.SetTrigger(HeadHide);
            headAnimator.SetTrigger(Death);

            Die();
        }

        public void TryToDieTailAttacking()
        {
            if (statsManager.Health.ObservableValue.Value > 0) return;
            
            animator.SetTrigger(attackEndAnimationTrigger);
            animator.SetTrigger(hideAnimationTrigger);
            animator.SetBool(isEnabledAnimationBool, false);

            // The head's death and the camera group's switch to the head come two seconds later,
            // while Die runs at once.
            Observable.Timer(TimeSpan.FromSeconds(2)).Take(1).Subscribe(_ =>
            {
                underwater.SetActive(false);
                targetGroupManager.SetHead();
                headAnimator.SetTrigger(Death);
            }).AddTo(this);
            
            Die();
        }
        
        public void TryToDieTailAttacking(float waitTime)
        {
            if (statsManager.Health.ObservableValue.Value > 0) return;
            
            animator.SetTrigger(attackEndAnimationTrigger);

            // The head's death trigger is delayed by waitTime seconds; nothing else is delayed.
            Observable.Timer(TimeSpan.FromSeconds(waitTime)).Take(1).Subscribe(_ =>
            {
                headAnimator.SetTrigger(Death);
            }).AddTo(this);

            Die();
        }

        /// <summary>
        /// Stops the boss logic, announces death and disables every collider so no further hits or
        /// damage come through collisions.
        /// </summary>
        private void Die()
        {
            audioManager.Play(new FmodAudioData("Actors/Enemies/SwampBoss/Death", headAnimator.transform));
            audioManager.ChangeMusicState("Battle_end");
            

            behaviorTree.DisableBehavior(true);
            behaviorTree.enabled = false;
            
            OnDie.OnNext(Unit.Default);

            mainCollider.enabled = false;
            colliderUp.enabled = false;
            colliderRight.enabled = false;
            colliderLeft.enabled = false;
            colliderDown.enabled = false;
        }

        private void Awake()
        {
            SpriteRenderer = GetComponent<SpriteRenderer>();
            
            // Built once, so its position is wherever the tail stood at Awake, not where a later
            // hit happens.
            var damageData = new DamageData(
                damage, 
                0, 0, ColorStorage.Effects.Bleeding.Ui,
                transform.position);
            
            #region Attack

            // Collisions from all four directional colliders share one handler, and objects hit
            // since the last Set*Collider call are dropped before it runs.
            Observable.Merge(colliderUp.OnCollisionEnter2DAsObservable(),
                    colliderDown.OnCollisionEnter2DAsObservable(), colliderLeft.OnCollisionEnter2DAsObservable(),
                    colliderRight.OnCollisionEnter2DAsObservable()).Where(x => !objectsUnderAttack.Contains(x.gameObject))
                .Subscribe(collision =>
                {
                    collision.transform.TryGetComponent(out StateBehaviour stateBehaviour);

                    // Only StateBehaviour targets take damage, and only while isAttacking is true.
                    if (stateBehaviour && isAttacking)
                    {
                        objectsUnderAttack.Add(collision.gameObject);

                        stateBehaviour.DealDamage(damageData);
                    }

                    // A projectile is checked separately, so an object that is both would be
                    // damaged and also cost the tail health.
                    collision.transform.TryGetComponent(out Projectile projectile);

                    if (projectile)
                    {
                        objectsUnderAttack.Add(collision.gameObject);

                        statsManager.Health.ChangeAt(-additionalDamageFromProjectiles);
                        
                        projectile.Dispose();
                    }
                }).AddTo(this);
            #endregion

            #region AddMaterial
            // Requires an "AddColor" entry; the clone is tinted white at three-quarters alpha and
            // named for later removal.
            resourcesManager.Materials.TryGetValue("AddColor", out var material);
            var addColorMaterial = Instantiate(material);
            addColorMaterial.name = materialName;

            addColorMaterial.color = materialColor;
            
            // Pairwise emits from the second health value on, and only decreases pass, each mapped
            // to true; ShareReplay lets both merged branches use one subscription.
            var healthChangeDelegate =
                statsManager.Health.ObservableValue.Pairwise().Where(health => health.Current < health.Previous)
                    .SelectTo(true).ShareReplay();

            // Each health drop inserts the flash material and a false arrives 300 ms later to
            // remove it. Two hits 100 ms apart insert two copies, and the first removal clears
            // both, since removal matches by name.
            Observable.Merge(healthChangeDelegate, healthChangeDelegate.SelectTo(false).Delay(TimeSpan.FromMilliseconds(300)))
                .Subscribe(isInsertColor =>
                {
                    if (isInsertColor)
                    {
                        InsertColorMaterial(addColorMaterial);
                    }
                    else
                    {
                        RemoveColorMaterial();
                    }
                }).AddTo(this);
            #endregion
        }

        /// <summary>
        /// Inserts at index 1, after the base material, so the renderer needs at least one material
        /// or List.Insert throws.
        /// </summary>
        public void InsertColorMaterial(Material material)
        {
            var materials = SpriteRenderer.materials.ToList();
            materials.Insert(1, material);
            SpriteRenderer.materials = materials.ToArray();
        }

        public void RemoveColorMaterial()
        {
            // Uses Contains because renderer material instances carry a suffix after the assigned
            // name.
            SpriteRenderer.materials = SpriteRenderer.materials.Where(material => !material.name.Contains(materialName)).ToArray();
        }

        /// <summary>
        /// Plays a wave at that side's wave point, arms the collider and resets who has been hit;
        /// the right, down and left variants do the same for their sides.
        /// </summary>
        public void SetUpCollider()
        {
            soundWave.PlayAt(wavePointUp.transform.position);
            
            colliderUp.enabled = true;
            
            objectsUnderAttack.Clear();
        }
        
        public void SetRightCollider()
        {
            soundWave.PlayAt(wavePointRight.transform.position);
            
            colliderRight.enabled = true;
            
            objectsUnderAttack.Clear();
        }
        
        public void SetDownCollider()
        {
            soundWave.PlayAt(wavePointDown.transform.position);
            
            colliderDown.enabled = true;
            
            objectsUnderAttack.Clear();
        }
        
        public void SetLeftCollider()
        {
            soundWave.PlayAt(wavePointLeft.transform.position);
            
            colliderLeft.enabled = true;
            
            objectsUnderAttack.Clear();
        }
        
        public void Attack()
        {
            animator.SetTrigger(startAnimationTrigger);
        }

        /// <summary>
        /// Disarms all four directional colliders but leaves mainCollider alone.
        /// </summary>
        public void AttackEnd()
        {
            colliderUp.enabled = false;
            colliderLeft.enabled = false;
            colliderRight.enabled = false;
            colliderDown.enabled = false;
            
            animator.SetTrigger(attackEndAnimationTrigger);
        }

        public void Hide()
        {
            animator.SetTrigger(hideAnimationTrigger);
        }

        /// <summary>
        /// Two communicate objects are equal only when they are the same instance.
        /// </summary>
        public bool Equals(ICommunicate other)
        {
            return ReferenceEquals(this, other);
        }
        
        #region CommunicateInterface
        
        public GameObject GameObject => gameObject;
        
        /// <summary>
        /// Returns null once health is zero or lower, so dead tails neither play the hit sound nor
        /// report hits.
        /// </summary>
        public DamageResponseData DealDamage(DamageData damageData)
        {
            if (statsManager.Health.Value <= 0) return null;
            
            audioManager.Play(new FmodAudioData("Actors/Enemies/SwampBoss/DamageTail", transform));
            
            var responseData = statsManager.ReduceHealth(damageData);

            if (damageData.Owner is PlayerStateBehaviour playerStateBehaviour)
            {
                // Uses the melee weapon's name when one is shown, otherwise the bow's.
                var weaponName = playerStateBehaviour.WeaponView != null ? playerStateBehaviour.WeaponView.Weapon.NameKey : playerStateBehaviour.BowView.Bow.NameKey;
                
                if (responseData.IsDamaged)
                {
                    playerStateBehaviour.OnHit.OnNext(responseData);
                    EventManager.SendPlayerHit(GetType().ToString(), weaponName, playerStateBehaviour.GetType().ToString(),
                        damageData);
                }

                // A single hit can raise both the hit and the kill events.
                if (responseData.IsKilled)
                {
                    playerStateBehaviour.OnKill.OnNext(responseData);
                    EventManager.SendPlayerKill(GetType().ToString(), weaponName, playerStateBehaviour.GetType().ToString(),
                        damageData);
                }
            }

            return responseData;
        }
        
        public bool IsTargetable => true;
        public bool IsDamagable => true;
        
        public IBehaviorManager GetBehaviorManager()
        {
            return null;
        }
        
        public StatsManager GetStats() => statsManager;

        public bool IsStunned => false;

        /// <summary>
        /// Effects go to the shared effect manager with this tail as their holder.
        /// </summary>
        public void AddEffect(Effect effect)
        {
            effectManager.AddEffect(effect, this);
        }

        public void RemoveEffect(string effectId)
        {
            effectManager.RemoveEffect(effectId);
        }

        #endregion
    }
}
