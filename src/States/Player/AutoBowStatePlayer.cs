/*
 * Runs the auto-bow ultimate. Entering spends stamina, marks the ultimate in progress, points the
 * bow straight up and starts a charge sound. Tick then feeds frame time to the bow charge until it
 * is full and the second attack input is released, and at that point fires the ultimate once. The
 * canShoot latch stops both charging and re-firing until OnExit clears it along with the bow's
 * transform, charge and sorting. Every hook returns early without a bow view, so nothing is spent
 * or shown without one.
 */
using System;
using UniRx;
using UnityEngine;
using Random = UnityEngine.Random;
using ScrObj.PlayerEquipments.DamagingEquipments;

namespace States.Player {
    public class AutoBowStatePlayer : State {
        private PlayerStateBehaviour playerContext;
        private Vector2 shootDirection;
        private Managers.Target.TargetManager targetManager;
        private AutoBowArrow.Pool arrowPool;
        private SplashRadius.Pool splashPool;
        private BowView bowView => playerContext.BowView;
        private WeaponView weaponView => playerContext.WeaponView;
        private Animator animator;
        private Rigidbody2D rb => playerContext.Rigidbody;
        private Vector2 movement => playerContext.PlayerInputManager.Movement.Value;
        private readonly Func<float> speed;
        private float attackChargeMaxValue;
        private string movementAnimationId;
        private string idleAnimationId;
        private bool canShoot;
        private float staminaCost => playerContext.StatsManagerPlayer.ShootStats.ShootStaminaCost.Value;
        private AutoBowUltimate ultimate;

        public override string Id { get; }
        /// <summary>
        /// Reports performing while the ultimate's InProgress flag is true, and OnEnter sets that
        /// flag to true.
        /// </summary>
        public override bool IsPerforming => ultimate.InProgress;
        public float StaminaCost => staminaCost;

        public AutoBowStatePlayer(PlayerStateBehaviour context, AutoBowArrow.Pool arrowPool,
            SplashRadius.Pool splashPool, Func<float> speed, string id, string movementAnimationId,
            string idleAnimationId)
            : base(id, context) {
            this.playerContext = context;
            targetManager = context.TargetManager;
            animator = context.Animator;
            this.speed = speed;
            this.arrowPool = arrowPool;
            this.splashPool = splashPool;
            this.movementAnimationId = movementAnimationId;
            this.idleAnimationId = idleAnimationId;
            Id = id;
            ultimate = playerContext.UltimateManager.WeaponUltimate as AutoBowUltimate;
        }

        public override void OnEnter() {
            if (bowView == null) {
                return;
            }

            ultimate.InProgress = true;
            // Stamina is taken once on entry rather than per shot, at the current shoot stamina
            // cost.
            playerContext.StatsManagerPlayer.Stamina.ChangeAt(-staminaCost, false);
            bowView.SetActiveSorting(false);
            bowView.canRotating = false;
            OnEnterPreparing();
            // Force-notify makes subscribers receive true even if the value already was true.
            playerContext.UltimateManager.UltimateInProgress.SetValueAndForceNotify(true);
            playerContext.AudioManagerFmod.Play(new Models.FmodAudioData("Actors/Players/Classes/Recruit/ShootCharge",
                playerContext.transform, default, default, true, true));

            // AddTo ties the timer subscription to the player component, so it is disposed if that
            // object is destroyed before 0.2 s have passed.
            Observable.Timer(TimeSpan.FromSeconds(0.2f))
                .FirstOrDefault()
                .Subscribe(_ => { bowView.Charge(); })
                .AddTo(playerContext);
        }

        public override void Tick() {
            if (bowView == null) {
                return;
            }

            // Once the shot has fired, the charge stops advancing.
            if (!canShoot) {
                bowView.AttackCharge.ChangeAt(Time.deltaTime, false);
            }

            animator.Play(Animator.StringToHash(idleAnimationId));
            // Here directionY is fixed at -1 instead of following the target.
            animator.SetFloat("directionY", -1);

            // Fires on the first frame the charge is full while Attack2 is not held. Holding the
            // button keeps a full charge waiting.
            if (bowView.AttackCharge.IsMaxValue && !canShoot && !playerContext.PlayerInputManager.Attack2.Value) {
                canShoot = true;

                playerContext.UltimateManager.Use();
                ultimate.Shoot(arrowPool, splashPool, targetManager, playerContext);
            }
        }

        public override void FixedTick() {
            rb.AddForce(movement * speed());
            rb.velocity = Vector3.ClampMagnitude(rb.velocity, 6f);
        }

        public override void OnExit() {
            if (bowView == null) {
                return;
            }

            bowView.ResetTransform();
            bowView.AttackCharge.Reset();

            bowView.canRotating = true;
            bowView.Release();
            bowView.SetActiveSorting(true);

            playerContext.UltimateManager.UltimateInProgress.SetValueAndForceNotify(false);

            // Clearing the latch lets the next entry charge and fire again.
            canShoot = false;
        }

        private void OnEnterPreparing() {
            if (bowView == null) {
                return;
            }

            if (weaponView != null) {
                weaponView.Hide(true);
            }

            bowView.Show();

            Observable.Timer(TimeSpan.FromMilliseconds(30))
                .FirstOrDefault()
                .Subscribe(_ => {
                    // Atan2(1, 0) is pi/2 radians, so angle is 90 degrees, rotating the bow about
                    // z and lifting it 0.1 units along local up.
                    var angle = Mathf.Atan2(1, 0) * Mathf.Rad2Deg;
                    var bowTransform = bowView.transform;
                    bowTransform.localRotation = Quaternion.AngleAxis(angle, Vector3.forward);
                    bowTransform.localPosition = Vector3.up * 0.1f;
                })
                .AddTo(playerContext);
        }
    }
}
