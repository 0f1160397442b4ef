/*
 * Player state for the queue bow ultimate. It hides the weapon view, shows and aims the bow, and
 * starts charging after 0.2 seconds. It fires the ultimate once the charge is full, while the
 * player keeps moving at capped speed. The ultimate is flagged as in progress for the whole state,
 * and exit undoes the aim, bow transform and charge.
 */
using System;
using Managers;
using Managers.Target;
using Projectiles;
using UniRx;
using UnityEngine;
using ScrObj.PlayerEquipments.DamagingEquipments;
using static MyNumber;
using static UniRx.ObservableExtensions;

namespace States.Player
{
    public class QueueUltimateStatePlayer : State
    {
        public override string Id { get; }
        public bool IsStartShooting;

        private PlayerStateBehaviour playerContext;
        private readonly Func<float> speed;
        private Projectile.Factory arrowFactory;
        private float attackChargeMaxValue;
        private string movementAnimationId;
        private string idleAnimationId;
        private float startTime;

        /// <summary>
        /// For example, entering at 10 with a shoot duration of 2 and a maximum charge of 1 keeps
        /// the state performing until 13 seconds.
        /// </summary>
        public override bool IsPerforming => Time.time <= startTime + ultimate.ShootDuration + bowView.Bow.MaxChargeSeconds;

        private Rigidbody2D rb => playerContext.Rigidbody;
        private Animator animator => playerContext.Animator;
        private Vector2 movement => playerContext.PlayerInputManager.Movement.Value;
        private StatsManagerPlayer statsManager => playerContext.StatsManagerPlayer;
        private TargetManager targetManager => playerContext.TargetManager;
        private BowView bowView => playerContext.BowView;
        private WeaponView weaponView => playerContext.WeaponView;
        /// <summary>
        /// The as cast gives null for any other ultimate type, so this state needs a
        /// QueueBowUltimate equipped.
        /// </summary>
        private QueueBowUltimate ultimate => playerContext.UltimateManager.WeaponUltimate as QueueBowUltimate;
        private Vector2 direction => playerContext.TargetManager.Direction.Value;

        public QueueUltimateStatePlayer(PlayerStateBehaviour context, Projectile.Factory arrowFactory,
            Func<float> speed, string id, string movementAnimationId,
            string idleAnimationId) : base(id, context)
        {
            playerContext = context;
            this.arrowFactory = arrowFactory;
            this.speed = speed;
            this.movementAnimationId = movementAnimationId;
            this.idleAnimationId = idleAnimationId;
            Id = id;
        }

        public override void OnEnter()
        {
            startTime = Time.time;
            OnEnterPreparing();
            playerContext.UltimateManager.UltimateInProgress.SetValueAndForceNotify(true);

            // The delayed Charge call is bound to the player object's lifetime, not to this
            // state's exit.
            Observable.Timer(TimeSpan.FromSeconds(0.2f)).FirstOrDefault()
                .Subscribe(_ => bowView.Charge())
                .AddTo(playerContext);
            SetAim(true);
        }

        public override void Tick()
        {
            bowView.AttackCharge.ChangeAt(Time.deltaTime);

            // IsStartShooting makes the ultimate fire at most once per entry; OnExit clears it.
            if (bowView.AttackCharge.IsMaxValue && playerContext.UltimateManager.IsAvailable && !IsStartShooting)
                UseUltimate();

            var animationId = movement == Vector2.zero
                ? idleAnimationId
                : movementAnimationId;

            animator.Play(Animator.StringToHash(animationId));
            animator.SetFloat("directionY", direction.y.ToNearestOne());
        }

        public override void FixedTick()
        {
            rb.AddForce(movement * speed());
            // Force builds up on each physics step, and velocity is then clamped to a magnitude of
            // 6, so (8, 0) becomes (6, 0).
            rb.velocity = Vector3.ClampMagnitude(rb.velocity, 6);
        }

        public override void OnExit()
        {
            SetAim(false);
            IsStartShooting = false;
            bowView.Release();
            bowView.ResetTransform();
            bowView.AttackCharge.Reset();
            playerContext.UltimateManager.UltimateInProgress.SetValueAndForceNotify(false);
        }


        private void UseUltimate()
        {
            IsStartShooting = true;
            playerContext.UltimateManager.Use();
            ultimate.Shoot(targetManager, arrowFactory, playerContext.gameObject, statsManager);
        }

        private void SetAim(bool status)
        {
            // True turns on the bow's looking direction and turns off directional scaling; false
            // swaps both back.
            bowView.SetActiveLookingDirection(status);
            bowView.SetActiveDirectionalScaling(!status);
        }

        private void OnEnterPreparing()
        {
            // The weapon view may be absent, in which case only the bow is shown.
            if (weaponView != null)
                weaponView.Hide();
            bowView.Show();
        }
    }
}
