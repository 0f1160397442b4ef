/*
 * Pooled boss projectile that physics pushes along a set direction. It damages and stuns any
 * player it touches other than its owner, then disposes itself after its lifetime. SetDirection
 * supplies the direction, the owner and the sprite rotation, and starts the lifetime timer.
 * OnDespawned zeroes the direction and velocities, so a reused instance stays still until it gets
 * a new direction.
 */
using UnityEngine;
using UniRx;
using UniRx.Triggers;
using System;
using Custom;

namespace Projectiles
{
    public class SwampBossShockwave : Projectile
    {
        [SerializeField]
        private float speed = 3;
        [SerializeField]
        private float damage = 20;

        [SerializeField]
        private float stunForce = 1;
        [SerializeField]
        private float stunDuration = 2;

        private Rigidbody2D rb;
        private GameObject owner;
        private Transform gfx;

        private Vector3 targetDirection;

        private void Awake()
        {
            rb = GetComponent<Rigidbody2D>();
            gfx = GetComponentInChildren<Transform>();
        }

        public override void OnDespawned()
        {
            base.OnDespawned();
            targetDirection = Vector3.zero;
            rb.velocity = Vector2.zero;
            rb.angularVelocity = 0f;
            transform.GetChild(0).localRotation = Quaternion.identity;
            transform.rotation = Quaternion.identity;
            owner = null;
        }

        private void Start()
        {
            // Force is added on every physics step, so the wave keeps accelerating instead of
            // moving at a constant speed, and an unnormalized direction scales the push. A zero
            // direction, as after despawn, adds nothing.
            Observable.EveryFixedUpdate()
                .Where(_ => targetDirection != Vector3.zero)
                .Subscribe(_ =>
                {
                    rb.AddForce(targetDirection * speed);
                })
                .AddTo(this);

            this.OnTriggerEnter2DAsObservable()
                .Where(x => x.gameObject != owner)
                .Select(collider => collider.GetComponent<PlayerStateBehaviour>())
                .Where(x => x != null)
                .Subscribe(communicate =>
                {
                    if (communicate == null)
                    {
                        return;
                    }

                    // Hits are not recorded, so a player who leaves and re-enters the trigger can
                    // be damaged and stunned again.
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
                        true
                        );

                    damageData.Value = (float)Math.Round(damageData.Value);

                    DamageResponseData response = communicate.DealDamage(damageData);
                    if (response.IsDamaged)
                    {
                        communicate.GetBehaviorManager()?.Stun(transform, stunForce, stunDuration);
                        OnHit.OnNext(response);
                    }
                })
                .AddTo(this);
        }

        public override void SetDirection(Vector3 direction, float lifeTime, GameObject owner)
        {
            // A zero vector would get no force from the fixed-step loop, so it falls back to
            // pointing right.
            if (direction == Vector3.zero)
            {
                direction = Vector3.right;
            }

            this.targetDirection = direction;
            this.owner = owner;

            // Gives the angle in degrees from the x axis; direction (0,1) gives 90, which turns
            // the graphic a quarter turn counterclockwise.
            float currentAngle = Mathf.Atan2(targetDirection.y, targetDirection.x) * Mathf.Rad2Deg;

            gfx.localRotation = Quaternion.AngleAxis(currentAngle, Vector3.forward);

            // After lifeTime seconds, the base Dispose clears subscriptions and returns the
            // instance to its pool.
            Observable.Timer(TimeSpan.FromSeconds(lifeTime))
                .FirstOrDefault()
                .Subscribe(_ =>
                {
                    Dispose();
                });

        }


    }
}
