/*
 * Succeeds when the player's input direction points toward this object closely enough, judged by
 * comparing the dot product of two unit vectors with the dotProduct threshold.
 */
using BehaviorDesigner.Runtime.Tasks;
using Managers;
using UnityEngine;

namespace BehaviourDesigner.Targeting.Conditional
{
    [TaskCategory("_Targeting")]
    public class IsPlayerLooking : BehaviorDesigner.Runtime.Tasks.Conditional
    {
        [SerializeField] private SharedContainer sharedContainer;
        [SerializeField] [Range(-1f, 1f)] [Header("1 - игрок смотрит на нас, -1 игрок отвёрнут")]
        private float dotProduct;

        private PlayerStateBehaviour player;
        
        public override void OnAwake()
        {
            // The player is resolved once in OnAwake through the PlayersManager in the shared
            // container.
            player = sharedContainer.Value.Resolve<PlayersManager>().Player;
            base.OnAwake();
        }

        public override TaskStatus OnUpdate()
        {
            // This direction runs from the player to this object.
            Vector3 direction = (transform.position - player.transform.position).normalized;
            Vector2 playerLook = player.PlayerInputManager.Direction.Value.normalized;
            // With a threshold of 0.5, the player's facing must be within 60 degrees of this
            // object. A threshold of 0 accepts any facing up to sideways.
            float dot = Vector3.Dot(direction, playerLook);
            if (dot >= dotProduct)
            {
                return TaskStatus.Success;
            }

            return TaskStatus.Failure;
        }
    }
}
