/*
 * Runs the power-shot ultimate as a charge-then-release state. Entering sets the bow's charge
 * maximum to the ultimate's charge time, turns off aim help, starts a charge sound and shows the
 * bow looking toward the target. Tick advances the charge each frame. The arrow is fired in
 * OnExit, so any transition that leaves the state releases the shot, after which the charge
 * maximum, aim help, bow scaling and sound are restored.
 */
using Managers;
using Managers.Target;
using Models;
using Projectiles.Arrows;
using UniRx;
using UnityEngine;
using ScrObj.PlayerEquipments.DamagingEquipments;

namespace States.Player {
    public class PowerShotStatePlayer : State {
        private readonly PlayerStateBehaviour playerContext;
        private BowView bowView => playerContext.BowView;
        private WeaponView weaponView => playerContext.WeaponView;
        private TargetManager targetManager => playerContext.TargetManager;
        private readonly PowerShotArrow.Pool arrowPool;
        private readonly Animator animator;
        private readonly AudioManagerFmod audioManager;
        private readonly FmodAudioData chargeSound;
        private string movementAnimationId;
        private string idleAnimationId;
        private float attackChargeMaxValue;
        private Vector2 movement => playerContext.PlayerInputManager.Movement.Value;
        private Vector2 direction => playerContext.TargetManager.Direction.Value;
        public float StaminaCost => playerContext.StatsManagerPlayer.ShootStats.ShootStaminaCost.Value;
        public override string Id { get; }
        /// <summary>
        /// This stays true until the charge reaches its maximum, so the state reports performing
        /// for the whole charge time set in OnEnter.
        /// </summary>
        public override bool IsPerforming => !bowView.AttackCharge.IsMaxValue;

        /// <summary>
        /// Holds the handle returned by the play call in OnEnter, so OnExit can stop and release
        /// that same instance.
        /// </summary>
        private FMOD.Studio.EventInstance chargingSound;

        public PowerShotStatePlayer(PlayerStateBehaviour context, PowerShotArrow.Pool arrowPool, string id,
            string movementAnimationId, string idleAnimationId, FmodAudioData chargeSound)
            : base(id, context) {
            this.playerContext = context;
            animator = context.Animator;
            audioManager = context.AudioManagerFmod;
            this.chargeSound = chargeSound;
            this.arrowPool = arrowPool;
            this.movementAnimationId = movementAnimationId;
            this.idleAnimationId = idleAnimationId;
            Id = id;
        }

        public override void OnEnter() {
            // Without a PowerShotUltimate the bow keeps its current charge maximum.
            if (playerContext.UltimateManager.WeaponUltimate is PowerShotUltimate ultimate) {
                bowView.AttackCharge.MaxValue.ObservableValue.Value = ultimate.ChargeTime;
            }

            if (playerContext.TargetManager is PlayerTargetManager pTargetManager) {
                pTargetManager.IsNeedAimHelp = false;
            }

            chargingSound = audioManager.Play(chargeSound);

            bowView.SetActiveLookingDirection(true);
            bowView.SetActiveDirectionalScaling(false);
            // With directional scaling switched off, the parent's scale is set to one so no
            // earlier scale stays applied.
            bowView.transform.parent.localScale = Vector2.one;

            OnEnterPreparing();
            playerContext.UltimateManager.UltimateInProgress.SetValueAndForceNotify(true);

            Observable.Timer(System.TimeSpan.FromSeconds(0.2f))
                .FirstOrDefault()
                .Subscribe(_ => { bowView.Charge(); })
                .AddTo(playerContext);
        }

        public override void Tick() {
            TickPreparing();

            var animationId = movement != Vector2.zero ? movementAnimationId : idleAnimationId;
            animator.Play(Animator.StringToHash(animationId));
            animator.SetFloat("directionY", MyNumber.ToNearestOne(direction.y));
        }

        public override void OnExit() {
            if (playerContext.TargetManager is PlayerTargetManager pTargetManager) {
                pTargetManager.IsNeedAimHelp = true;
            }

            // Putting the maximum back to its Base value undoes the override made in OnEnter.
            bowView.AttackCharge.MaxValue.ObservableValue.Value = bowView.AttackCharge.MaxValue.Base;

            // Use runs before Shoot, and the shot is fired at whatever charge level was reached.
            playerContext.UltimateManager.Use();
            Shoot();
            bowView.SetActiveLookingDirection(false);
            bowView.SetActiveDirectionalScaling(true);

            bowView.Release();

            // ALLOWFADEOUT lets the event fade out instead of cutting off, and release frees the
            // instance once it has stopped.
            chargingSound.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
            chargingSound.release();

            playerContext.UltimateManager.UltimateInProgress.SetValueAndForceNotify(false);
        }

        private void TickPreparing() {
            bowView.AttackCharge.ChangeAt(Time.deltaTime, false);
        }

        private void Shoot() {
            // The transform and charge are reset even when no PowerShotUltimate is present and
            // nothing is fired.
            if (playerContext.UltimateManager.WeaponUltimate is PowerShotUltimate ultimate) {
                ultimate.Shoot(arrowPool, targetManager, playerContext);
            }

            bowView.ResetTransform();
            bowView.AttackCharge.Reset();
        }

        private void OnEnterPreparing() {
            if (weaponView != null) {
                weaponView.Hide(true);
            }

            if (playerContext.BowWeaponView != null) {
                playerContext.BowWeaponView.Hide(true);
            }

            bowView.Show();
        }
    }
}
