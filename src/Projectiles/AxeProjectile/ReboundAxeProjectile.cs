/*
 * Runs a bouncing axe ultimate that flies from target to target and then back to its owner. The
 * Transform overload of SetDirection starts a throw: it reads the owner's ReboundThrowUltimate for
 * speed, spin, damage and rebound count. When no target is given, it creates a temporary point
 * ahead of the player. Each frame the axe speeds up and moves toward the current target; on
 * arrival it deals damage, picks the nearest unhit enemy and, after ReboundCount rebounds, returns
 * to the owner, which disposes it. Touching the "Rigid" layer also sends it home. OnDespawned
 * resets targets, the hit history and the temporary point.
 */
using System.Collections.Generic;
using System.Linq;
using Communicate;
using DG.Tweening;
using Factories;
using Managers;
using Models;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using Zenject;
using Object = UnityEngine.Object;
using ScrObj.PlayerEquipments.DamagingEquipments;

namespace Projectiles.AxeProjectile
{
    public class ReboundAxeProjectile : Projectile
    {
        public class Factory : ObservableFactory<Vector2, ReboundAxeProjectile> { }

        [SerializeField]
        private SpriteRenderer image;

        /// <summary>
        /// Write-only; must be set before SetDirection, which reads its FrontSprite.
        /// </summary>
        public ScrObj.PlayerEquipments.DamagingEquipments.Weapon Weapon
        {
            set => weapon = value;
        }

        public float DamageModifier { get; set; } = 1f;

        private AudioContainer audioContainer;
        private StatsManager statsManager;
        private ScrObj.PlayerEquipments.DamagingEquipments.Weapon weapon;
        private ReboundThrowUltimate throwUltimate;
        private Vector3 targetPoint;
        private ReactiveProperty<bool> isFlying = new(true);
        public ReadOnlyReactiveProperty<bool> IsFlying;
        /// <summary>
        /// Targets already damaged on this throw. GetNextTarget skips them, and may clear the set
        /// when no fresh enemy is left.
        /// </summary>
        protected HashSet<ICommunicate> ObjectsUnderAttack = new();
        /// <summary>
        /// Counts every arrival, including arrivals at a created point or at an already-hit target.
        /// </summary>
        private ReactiveProperty<int> hitCount = new();
        private Transform target;
        private Tweener returnTween;
        private bool isReturn;
        private Transform ownerTransform;
        /// <summary>
        /// Temporary GameObject from CreatePoint, destroyed on despawn.
        /// </summary>
        private GameObject point;

        /// <summary>
        /// Grows by FlySpeedModifier per second while the axe is in flight.
        /// </summary>
        private float flySpeed;

        [Inject]
        private void Init(StatsManager statsManager)
        {
            this.statsManager = statsManager;
        }

        private void Awake()
        {
            audioContainer = GetComponentInChildren<AudioContainer>();
            IsFlying = isFlying.ToReadOnlyReactiveProperty();
        }

        /// <summary>
        /// This subscription is added to disposable on each spawn. isReturn ensures it redirects
        /// the axe to the owner only once per throw.
        /// </summary>
        public override void OnSpawned(Vector2 worldPosition, IMemoryPool pool)
        {
            base.OnSpawned(worldPosition, pool);
            isFlying.Value = true;
            gameObject.OnTriggerEnter2DAsObservable().Where(x => x.gameObject.layer == LayerMask.NameToLayer("Rigid") && !isReturn).Subscribe(x =>
            {
                target = ownerTransform;
                isReturn = true;
            }).AddTo(disposable);
        }

        /// <summary>
        /// Empty; throws start through the Transform overload below.
        /// </summary>
        public override void SetDirection(Vector3 direction, float lifeTime, GameObject owner)
        {
        }
        
        public override void OnDespawned()
        {
            base.OnDespawned();
            targetPoint = Vector3.zero;
            target = null;
            transform.GetChild(0).localRotation = Quaternion.identity;
            transform.rotation = Quaternion.identity;
            ObjectsUnderAttack.Clear();
            hitCount.Value = 0;
            isFlying.Value = false;
            isReturn = false;
            // Removes the point created for a throw without a target, so each point lasts only
            // until despawn.
            Object.Destroy(point);
        }

        public void SetDirection(Transform direction, float lifeTime, GameObject owner)
        {
            target = direction;
            transform.position = owner.transform.position;
            ownerTransform = owner.transform;
            // The owner's current weapon ultimate must be a ReboundThrowUltimate; all speed, spin,
            // damage and rebound values come from it.
            throwUltimate = owner.GetComponent<PlayerStateBehaviour>().UltimateManager.WeaponUltimate as ReboundThrowUltimate;
            flySpeed = throwUltimate.FlySpeed;
            image.sprite = weapon.FrontSprite;
            // Detached from any parent so owner movement does not carry the axe along.
            transform.parent = null;
            
            transform.DOLocalRotate(new Vector3(0f, 0f, 360f), 1f / throwUltimate.RotationSpeed,
                    RotateMode.LocalAxisAdd)
                .SetRelative()
                .SetEase(Ease.Linear)
                .SetLoops(-1);
            
            // With no target, the axe flies to a point ahead of the player's input direction.
            if (target == null)
            {
                target = CreatePoint(ownerTransform);
            }

            Observable.EveryUpdate().Where(_ => target != null).Subscribe(_ =>
            {
                // Speed builds linearly. FlySpeed 10 with modifier 5 reaches 15 after one second
                // of flight.
                flySpeed += throwUltimate.FlySpeedModifier * Time.deltaTime;
                
                if (FlyTo(target.position))
                {
                    DealDamage(target);

                    // Skips the search if target became null during DealDamage.
                    if (target != null)
                    {
                        target = GetNextTarget(target.position);
                    }

                    hitCount.Value++;

                    // With ReboundCount 3, the count first exceeds it on the fourth arrival, which
                    // sends the axe home. Arriving at the owner then disposes it.
                    if (hitCount.Value > throwUltimate.ReboundCount)
                    {
                        target = ownerTransform;
                    }
                }
            }).AddTo(disposable);
            audioContainer.commonAudioSource.Play();
        }

        /// <summary>
        /// The point is the player's position plus the input direction scaled by MovementDuration.
        /// Direction (1,0) with MovementDuration 4 gives a point 4 units to the right.
        /// </summary>
        private Transform CreatePoint(Transform playerTransform)
        {
            Vector3 position = playerTransform.position + (Vector3)(playerTransform.GetComponent<PlayerStateBehaviour>()
                .PlayerInputManager.Direction.Value * throwUltimate.MovementDuration);
            point = new GameObject();
            point.transform.position = position;
            return point.transform;
        }

        /// <summary>
        /// velocity is a fresh local on each call, so nothing carries over between frames. Arrival
        /// means being within 0.01 units of the target.
        /// </summary>
        private bool FlyTo(Vector3 to)
        {
            Vector3 velocity = Vector3.zero;
            transform.position = Vector3.SmoothDamp(transform.position, to, ref velocity, 0, flySpeed);
            
            return Vector3.Distance(transform.position, to) <= 0.01f;
        }

        private void DealDamage(Transform enemy)
        {
            // Reaching the owner ends the throw.
            if (enemy == ownerTransform)
            {
                Dispose();
                return;
            }
            
            ICommunicate damagable = enemy.GetComponent<ICommunicate>();

            // Objects without an ICommunicate, such as the created point, and already-hit targets
            // take no damage but still count as an arrival.
            if (damagable == null || ObjectsUnderAttack.Contains(damagable))
            {
                return;
            }

            var damageData = statsManager.GetDamageData(
                color: ColorStorage.Effects.White,
                position: transform.position,
                damagable: damagable,
                reactAnimationOverride: StateReactionType.Default,
                hitDirection: target == null ? targetPoint : target.position,
                damageSource: DamageSource.SecondarySkill);

            // Damage and extra crit come from the ultimate; DamageModifier is not applied here.
            damageData.Value = throwUltimate.Damage;
            damageData.CritChance += throwUltimate.CritChance;

            // ICommunicate is cast to IDamagable here and in GetNextTarget, so every target found
            // must implement both.
            DamageResponseData damageResponseData = ((IDamagable)damagable).DealDamage(damageData);

            if (damageResponseData != null && damageResponseData.IsDamaged)
            {
                OnHit.OnNext(damageResponseData);
            }

            audioContainer.hitAudioSource.Play();
            
            // Recorded after the hit so that GetNextTarget, called right after, skips this target.
            ObjectsUnderAttack.Add(damagable);
        }

        private Transform GetNextTarget(Vector3 oldTarget)
        {
            // Candidates are colliders on the Enemy or GhostEnemy layers within SearchRadius of
            // the old target, not yet hit, ordered from nearest to the axe.
            var newTarget = Physics2D.OverlapCircleAll(oldTarget, throwUltimate.SearchRadius,
                    LayerMask.GetMask("Enemy", "GhostEnemy"))
                .Select(x => x.GetComponent<ICommunicate>())
                .Where(newTarget => !ObjectsUnderAttack.Contains(newTarget) && newTarget != null)
                .OrderBy(newTarget => Vector3.Distance(((IDamagable)newTarget).GameObject.transform.position, transform.position));

            ICommunicate result = newTarget.FirstOrDefault();

            // When every nearby enemy is already hit, rebounds remain and more than one enemy was
            // hit, the history is cleared. The search is then repeated without the current target,
            // so the axe can keep bouncing between enemies.
            if (result == null && hitCount.Value < throwUltimate.ReboundCount && ObjectsUnderAttack.Count > 1)
            {
                ObjectsUnderAttack.Clear();

                result = Physics2D.OverlapCircleAll(oldTarget, throwUltimate.SearchRadius,
                        LayerMask.GetMask("Enemy", "GhostEnemy"))
                    .Select(x => x.GetComponent<ICommunicate>())
                    .Where(newTarget => !ObjectsUnderAttack.Contains(newTarget) && newTarget != null && ((IDamagable)newTarget).GameObject.transform != target)
                    .OrderBy(newTarget => Vector3.Distance(((IDamagable)newTarget).GameObject.transform.position, transform.position))
                    .FirstOrDefault();
            }

            if (result != null)
            {
                return ((IDamagable)result).GameObject.transform;
            }
            
            // With no candidate, the axe heads home.
            return ownerTransform;
        }
    }
}
