/*
 * Returns Running on every update until the enemy behaviour reports that it has a target, and then
 * succeeds.
 */
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;

namespace BehaviourDesigner.Targeting.Action
{
    [TaskCategory("_Targeting")]
    public class WaitForTargetFound : BehaviorDesigner.Runtime.Tasks.Action
    {
        [SerializeField] private SharedStateBehavior currentBehavior;
        
        private EnemyStateBehaviour enemyState;

        public override void OnStart()
        {
            // The cached behaviour changes only when the shared value is an EnemyStateBehaviour.
            // Otherwise the previous one is kept.
            if (currentBehavior.Value is EnemyStateBehaviour behaviour)
            {
                enemyState = behaviour;
            }
            
            base.OnStart();
        }

        public override TaskStatus OnUpdate()
        {
            if (!enemyState.HaveTarget)
            {
                return TaskStatus.Running;
            }
            return TaskStatus.Success;
        }
    }
}
