/*
 * Moves the ghost's AroundTargetTransform along a circle of radius distance around the ghost's
 * current target, advancing the angle every frame, and finishes once the target is null. Setting
 * the shared resetPoint flag recomputes the start angle from the player's direction and reverses
 * the turning direction. While a target exists the task keeps returning Running.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using Managers;
using UnityEngine;
using Zenject;

namespace BehaviourDesigner.StateBehavior.Action
{
    [TaskCategory("_Actors/Ghost")]
    public class RotateAroundTarget : global::BehaviorDesigner.Runtime.Tasks.Action
    {
        [SerializeField]
        private SharedFloat distance = 2f;
        [SerializeField]
        private SharedFloat angleStep;
        [SerializeField]
        private SharedStateBehavior currentBehavior;
        [SerializeField]
        private SharedContainer currentDiContainer;
        [SerializeField]
        private SharedBool resetPoint;
        [SerializeField]
        private SharedFloat angleFix;
        
        private Ghost ghost;
        /// <summary>
        /// Current position on the circle in radians, kept between updates so the motion carries on
        /// from frame to frame.
        /// </summary>
        private float angle;
        private bool isInverse;
        private PlayersManager playersManager;


        public override void OnAwake()
        {
            playersManager = currentDiContainer.Value.Resolve<PlayersManager>();
            ghost = currentBehavior.Value.GetComponent<Ghost>();
        }

        public override TaskStatus OnUpdate()
        {
            if (ghost.Target.Value == null)
            {
                return TaskStatus.Success;
            }
            if (resetPoint.Value)
            {
                resetPoint.Value = false;
                // The flag is cleared so the reset runs once per request, and each reset flips the
                // sweep direction.
                isInverse = !isInverse;
                var playerPositionFromGhost = (ghost.transform.position - playersManager.Player.transform.position).normalized;
                // Atan2 of the player-to-ghost direction plus angleFix, in radians; a ghost
                // directly to the player's right gives 0 before angleFix.
                angle = Mathf.Atan2(playerPositionFromGhost.y, playerPositionFromGhost.x) + angleFix.Value;
            }
            // Offset on the unit circle: angle 0 gives (0,-1), below the target, and angle π/2
            // gives (1,0), to its right.
            var test = new Vector3(Mathf.Sin(angle), -Mathf.Cos(angle));
            ghost.AroundTargetTransform.position = ghost.Target.Value.transform.position + test * distance.Value;
            // Advances angleStep radians per second, scaled by frame time, in the direction set by
            // isInverse.
            angle = isInverse ? angle - angleStep.Value * Time.deltaTime : angle + angleStep.Value * Time.deltaTime;
            return TaskStatus.Running;
        }
    }
}
