/*
 * Checks health: the task fails when health is at or below moreThatValue and otherwise returns the
 * base Action's status. The useInject flag picks the health source, either a StatsManager resolved
 * once from the DI container or the StatsManager of the shared state behaviour.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using Managers;
using UnityEngine;
using Action = BehaviorDesigner.Runtime.Tasks.Action;

namespace BehaviourDesigner.StateBehavior.Action
{
    [TaskCategory("_StateBehavior/Stats")]
    public class IsHealthMoreThat : global::BehaviorDesigner.Runtime.Tasks.Action
    {
        [SerializeField]
        private SharedStateBehavior currentBehavior;
        [SerializeField]
        private bool useInject;
        [SerializeField]
        private SharedContainer container;
        [SerializeField]
        private SharedFloat moreThatValue;
        private StatsManager statsManager;
        
        public override void OnAwake()
        {
            if (useInject)
            {
                statsManager = container.Value.Resolve<StatsManager>();
            }
            base.OnAwake();
        }

        public override TaskStatus OnUpdate()
        {
            // An equal value fails: health 50 against a threshold of 50 returns Failure, while 51
            // passes.
            if ((useInject ? statsManager.Health.Value : currentBehavior.Value.StatsManager.Health.Value) <= moreThatValue.Value)
            {
                return TaskStatus.Failure;
            }
            return base.OnUpdate();
        }
    }
}
