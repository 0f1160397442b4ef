/*
 * Drives the player while aiming the bow. On entry it swaps the weapon view for the bow view and
 * resets the charge and the arms. Each frame it feeds the target direction to the animator and
 * blocks arm switching, and each physics step it pushes the body by the movement input. OnExit
 * lifts the switch block that Tick keeps setting.
 */
using System;
using UniRx;
using UnityEngine;

namespace States.Player {
    public class AimStatePlayer : State {
        private PlayerStateBehaviour playerContext;
        private Managers.Target.TargetManager targetManager;
        private Animator animator;
        private Rigidbody2D rb;
        private readonly Func<float> speed;
        private WeaponView weaponView => playerContext.WeaponView;
        private BowView bowView => playerContext.BowView;
        private Vector2 movement => playerContext.PlayerInputManager.Movement.Value;

        private float startedTime;
        private string movementAnimationId;
        private string idleAnimationId;
        public bool IsPerformed { get; private set; } = false;
        public override string Id { get; }

        public AimStatePlayer(PlayerStateBehaviour context, Func<float> speed, string id, string movementAnimationId,
            string idleAnimationId)
            : base(id, context) {
            this.playerContext = context;
            this.animator = context.Animator;
            rb = context.Rigidbody;
            targetManager = context.TargetManager;
            this.speed = speed;
            Id = id;
            this.movementAnimationId = movementAnimationId;
            this.idleAnimationId = idleAnimationId;
        }

        public override void Tick() {
            var direction = targetManager.Direction.Value;

            // With a zero direction the animator parameters keep whatever values they last had.
            if (direction != Vector2.zero) {
                animator.SetFloat("hasTarget", 1);
                animator.SetFloat("moveX", direction.x);
                animator.SetFloat("moveY", direction.y);
                animator.SetFloat("directionY", MyNumber.ToNearestOne(direction.y));
            }


            // Any nonzero input picks the movement clip, and the chosen state is replayed by
            // hashed name every frame.
            var animationId = movement != Vector2.zero ? movementAnimationId : idleAnimationId;
            animator.Play(Animator.StringToHash(animationId));
            // This is set again every frame and cleared only in OnExit.
            playerContext.PlayerArms.SwitchIsBlocked = true;
        }

        public override void FixedTick() {
            // speed is read on each step, so a changing value takes effect at once. For example,
            // input (1,0) at speed 20 adds a force of (20,0), and if velocity reaches (8,0) the
            // clamp cuts it to (6,0).
            rb.AddForce(movement * speed());
            rb.velocity = Vector3.ClampMagnitude(rb.velocity, 6f);
        }

        public override void OnEnter() {
            base.OnEnter();
            startedTime = Time.time;
            if (weaponView != null) {
                weaponView.Hide(true);
            }

            if (bowView != null) {
                bowView.Show();
                bowView.AttackCharge.Reset();
            }

            playerContext.PlayerArms.Reset();
        }

        public override void OnExit() {
            base.OnExit();
            playerContext.PlayerArms.SwitchIsBlocked = false;
        }
    }
}
