/*
 * Returns Running on every update until the swamp boss head reports that its dialogue has ended,
 * and then succeeds.
 */
using BehaviorDesigner.Runtime.Tasks;
using Enemies.Bosses.SwampBoss;
using UnityEngine;
using TaskStatus = BehaviorDesigner.Runtime.Tasks.TaskStatus;

namespace BehaviourDesigner.Actors.SwampBoss
{
    [TaskCategory("_Actors/Swamp Boss")]
    public class WaitForDialogueEnd : BehaviorDesigner.Runtime.Tasks.Action
    {
        [SerializeField] private SwampBossHead head;

        public override TaskStatus OnUpdate()
        {
            if (!head.IsDialogueEnd)
            {
                return TaskStatus.Running;
            }
            return TaskStatus.Success;
        }
    }
}
