/*
 * Succeeds when the slug mother's agent, following a path, has come within 0.1 units of its
 * destination.
 */
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;
using BehaviorDesigner.Runtime;
using TaskStatus = BehaviorDesigner.Runtime.Tasks.TaskStatus;

namespace BehaviourDesigner.Actors.SlugMother
{
    [TaskCategory("_Actors/Slug Mother")]
    public class IsSlugMotherWaiting : Conditional
    {
        [SerializeField] private global::SlugMother stateBehaviour;

        public override TaskStatus OnUpdate()
        {
            TaskStatus taskStatus = TaskStatus.Failure;
            
            // Off the NavMesh the task fails before it reads the agent's remaining distance.
            if (!stateBehaviour.Agent.isOnNavMesh)
            {
                return taskStatus;
            }

            // A remaining distance of 0.05 with a path gives Success, and 0.2 gives Failure.
            if (stateBehaviour.FollowState.HasPath && stateBehaviour.Agent.remainingDistance <= 0.1)
            {
                taskStatus = TaskStatus.Success;
            }
            
            return taskStatus;
        }
    }
}
