/*
 * A behaviour tree action that reports success on the first tick at which health is 0 or less.
 */
using BehaviorDesigner.Runtime.Tasks;
using Architecture;

namespace BehaviourDesigner.StateBehavior.Action
{
    [TaskCategory("_StateBehavior")]
    public class WaitForDie : BehaviorDesigner.Runtime.Tasks.Action
    {
        [UnityEngine.SerializeField]
        private SharedStateBehavior stateBehaviour;

        public override TaskStatus OnUpdate()
        {
            return stateBehaviour.Value.StatsManager.Health.Value <= 0 ? TaskStatus.Success : TaskStatus.Running;
        }
    }
}
