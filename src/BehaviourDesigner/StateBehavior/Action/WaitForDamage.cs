/*
 * A behaviour tree action that keeps running until this character's health falls below the value
 * recorded when the task started. Health comes either from a StatsManager resolved out of the
 * container or from the shared behaviour.
 */
using BehaviorDesigner.Runtime.Tasks;
using Architecture;
using BehaviorDesigner.Runtime;
using UnityEngine;
using Zenject;

namespace BehaviourDesigner.StateBehavior.Action
{
    [TaskCategory("_StateBehavior")]
    public class WaitForDamage : BehaviorDesigner.Runtime.Tasks.Action
    {
        [SerializeField]
        private SharedStateBehavior currentBehavior;
        
        /// <summary>
        /// Decides the health source for both OnStart and OnUpdate, so it must not change while the
        /// task runs.
        /// </summary>
        [SerializeField]
        private bool useInject;
        
        [SerializeField] 
        private SharedContainer container;

        private float oldHealthValue;
        private Managers.StatsManager statsManager;

        public override void OnStart()
        {
            if (useInject)
            {
                statsManager = container.Value.Resolve<Managers.StatsManager>();
                oldHealthValue = statsManager.Health.Value;
            }
            else
            {
                oldHealthValue = currentBehavior.Value.StatsManager.Health.Value;
            }
        }

        public override TaskStatus OnUpdate()
        {
            var currentHealthValue = useInject ? statsManager.Health.Value : currentBehavior.Value.StatsManager.Health.Value;
            
            // Only a drop below the baseline counts. A heal does not raise the baseline: from 100,
            // a heal to 120 followed by a hit down to 110 keeps the task running.
            if (currentHealthValue < oldHealthValue)
            {
                // The baseline moves down after each hit, so a later hit must fall further still.
                oldHealthValue = currentHealthValue;
                return TaskStatus.Success;
            }

            return TaskStatus.Running;
        }
    }
}
