/*
 * Computes the player's aim direction on each CalculateInputDirection call. The raw direction
 * comes from look input, or from movement while preparing a throw on a gamepad, and can be
 * smoothed. When the auto-aim setting is on and a found target lies within the aim-help cone, the
 * direction snaps to that target. IAimHelper is the threshold check this relies on.
 */
using JetBrains.Annotations;
using UnityEngine;
using Vector2 = UnityEngine.Vector2;

namespace Managers.Target
{
    public interface IAimHelper
    {
        public bool IsUseHelp(Vector2 targetDirection, Vector2 lookDirection);
    }
    public class PlayerTargetManager : TargetManager
    {
        private readonly ITargetFinder<Transform> targetFinder;
        private readonly IAimHelper aimHelper;
        private readonly PlayerInputManager inputManager;
        private readonly Transform playerTransform;
        private PlayerStateBehaviour player;

        public bool IsLocked { get; set; } = false;
        public float SmoothModifier;
        public bool IsNeedAimHelp = true;

        private Vector2 velocity = Vector2.zero;

        private Vector2 direction = Vector2.zero;

        public PlayerTargetManager(ITargetFinder<Transform> targetFinder,
            PlayerInputManager inputManager, PlayerStateBehaviour player, IAimHelper aimHelper)
        {
            this.targetFinder = targetFinder;
            this.inputManager = inputManager;
            playerTransform = player.transform;
            this.aimHelper = aimHelper;
            this.player = player;
        }

        public override void CalculateInputDirection()
        {
            // The finder runs even when the manager is locked, so its own Target still updates.
            // This manager's Target is cleared here and set again only by GetTargetLook.
            Transform target = targetFinder.TryFindTarget(playerTransform.position.ToVector2());
            Target.Value = null;

            // While locked, Direction keeps its previous value.
            if (IsLocked)
                return;

            Direction.Value = GetRawDirection();

            if (target == null)
                return;

            if (target && SettingsManager.Instance.IsAutoAim.Value)
                Direction.Value = GetTargetLook(playerTransform, target);
        }

        public override Vector2 GetRawDirection()
        {
            // Any device other than Gamepad uses the input look direction.
            if (player.PlayerInputManager.CurrentDeviceType.Value != PlayerInputManager.DeviceType.Gamepad)
            {
                return GetMouseDirection();
            }
            return GetGamepadDirection();
        }

        private Vector2 GetGamepadDirection()
        {
            // On a gamepad, preparing a throw aims with the movement stick, falling back to input
            // look when the stick is idle.
            if (player.IsPreparingThrow())
            {
                return GetMovementLook();
            }
            return GetMouseDirection();
        }

        private Vector2 GetMouseDirection()
        {
            return GetInputLook();
        }


        private Vector2 GetInputLook() => GetActiveVector(inputManager.Direction.Value, inputManager.LastDirection.Value);

        private Vector2 GetMovementLook() => GetActiveVector(inputManager.Movement.Value, GetInputLook());

        private Vector2 GetTargetLook(Transform playerTransform, Transform target)
        {
            Vector2 targetVector = (target.position - playerTransform.position).ToVector2().normalized;

            // The dot product is symmetric, so passing the current direction as the target
            // argument gives the same result. Outside the cone, or with help turned off, the raw
            // direction is kept.
            if (!aimHelper.IsUseHelp(Direction.Value, targetVector) || !IsNeedAimHelp)
                return Direction.Value;

            Target.Value = target;
            return targetVector.normalized;
        }

        private Vector2 GetActiveVector(Vector2 primaryDirection, Vector2 secondaryDirection)
        {
            // A zero primary vector falls back to the secondary; for example, a released stick
            // falls back to the last input direction.
            if (primaryDirection.sqrMagnitude <= float.Epsilon)
                primaryDirection = secondaryDirection;

            // direction and velocity persist between calls, so SmoothDamp continues from frame to
            // frame. A SmoothModifier of 0 or less snaps straight to the input.
            direction = SmoothModifier > 0f ?
                Vector2.SmoothDamp(direction, primaryDirection, ref velocity, SmoothModifier) : primaryDirection;

            // Normalizing a zero vector gives zero, so the result is zero when both inputs are
            // zero.
            return direction.normalized;
        }
    }
}
