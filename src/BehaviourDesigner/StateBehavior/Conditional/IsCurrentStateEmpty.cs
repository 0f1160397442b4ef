/*
 * Succeeds when the shared behaviour's state machine has no current state, and fails while any
 * state is set.
 */
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;
using TaskStatus = BehaviorDesigner.Runtime.Tasks.TaskStatus;


namespace BehaviourDesigner.StateBehavior.Conditional
{
    [TaskCategory("_StateBehavior")]
    public class IsCurrentStateEmpty : BehaviorDesigner.Runtime.Tasks.Conditional
    {
        [SerializeField] private SharedStateBehavior currentBehavior;
        
        
        public override TaskStatus OnUpdate()
        {
            // The current state is read through its Value, so an empty state is a null value.
            if (currentBehavior.Value.StateMachine.currentState.Value != null)
            {
                return TaskStatus.Failure;
            }

            return TaskStatus.Success;
        }
    }
}
