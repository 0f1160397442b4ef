/*
 * Keeps a running count of colliders on the "Rigid" layer that are inside the ghost's
 * GhostRigidTrigger, and lets the tree go on only once that count is zero or less. The counting
 * subscriptions are made in OnAwake, so they track enters and exits even while this task is not
 * running.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using UniRx;
using UniRx.Triggers;
using UnityEngine;

namespace BehaviourDesigner.StateBehavior.Action
{
    [TaskCategory("_Actors/Ghost")]
    public class CheckForRigidCollisions : global::BehaviorDesigner.Runtime.Tasks.Action
    {
        private Ghost ghost;
        [SerializeField]
        private SharedStateBehavior currentBehavior;
        private int rigidCount;
        private const string rigidLayerId = "Rigid";
        
        public override void OnAwake()
        {
            ghost = currentBehavior.Value.GetComponent<Ghost>();
            // Enter raises the count and exit lowers it, and AddTo ties both subscriptions to the
            // shared behaviour's lifetime.
            ghost.GhostRigidTrigger.OnTriggerEnter2DAsObservable().Where(x => x.gameObject.layer == LayerMask.NameToLayer(rigidLayerId)).Subscribe(_ => rigidCount++).AddTo(currentBehavior.Value);
            ghost.GhostRigidTrigger.OnTriggerExit2DAsObservable().Where(x => x.gameObject.layer == LayerMask.NameToLayer(rigidLayerId)).Subscribe(_ => rigidCount--).AddTo(currentBehavior.Value);
        }

        public override TaskStatus OnUpdate()
        {
            // Example: two rigid colliders enter and one exits, leaving 1, so the task stays
            // Running until the second one exits.
            if (rigidCount <= 0)
            {
                return TaskStatus.Success;
            }
            return TaskStatus.Running;
        }
    }
}
