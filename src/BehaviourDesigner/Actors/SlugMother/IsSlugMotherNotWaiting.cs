/*
 * Succeeds only once more than 1.5 seconds have passed since the waiting state started.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;
using TaskStatus = BehaviorDesigner.Runtime.Tasks.TaskStatus;


namespace BehaviourDesigner.Actors.SlugMother
{
    [TaskCategory("_Actors/Slug Mother")]
    public class IsSlugMotherNotWaiting : Conditional
    {
        [SerializeField] private global::SlugMother stateBehaviour;

        public override TaskStatus OnUpdate()
        {
            TaskStatus taskStatus = TaskStatus.Failure;

            // With StartTime 10, the task fails until 11.5 and succeeds from just after it.
            if (Time.time > stateBehaviour.WaitingState.StartTime + 1.5f)
            {
                taskStatus = TaskStatus.Success;
            }

            return taskStatus;
        }
    }
}
