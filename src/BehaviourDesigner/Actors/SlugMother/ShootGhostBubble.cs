/*
 * When the task starts, it fires one pooled ghost bubble from the ghost's attack point toward its
 * target, with the ghost passed as the bubble's owner.
 */
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;
using BehaviorDesigner.Runtime;
using TaskStatus = BehaviorDesigner.Runtime.Tasks.TaskStatus;

namespace BehaviourDesigner.Actors.SlugMother
{
    [TaskCategory("_Actors/Ghost")]
    public class ShootGhostBubble : BehaviorDesigner.Runtime.Tasks.Action
    {
        [SerializeField] private Ghost ghost;
        [SerializeField] private SharedContainer container;

        public override void OnStart()
        {
            var ghostBubblePool = container.Value.Resolve<GhostBubble.Pool>();
            // The aim is the unit direction from the ghost's transform to the target, taken after
            // ResetZAxis on both points. It is measured from the transform, not from the attack
            // point.
            ghostBubblePool.Spawn(ghost.AttackPoint.position,
                (ghost.Target.Value.position.ResetZAxis() - ghost.transform.position.ResetZAxis()).normalized,
                ghost.gameObject);
            
            base.OnStart();
        }
    }
}
