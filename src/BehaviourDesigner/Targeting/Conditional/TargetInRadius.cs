/*
 * Succeeds when the enemy's target exists and lies within radius of the enemy, and fails
 * otherwise.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;

namespace BehaviourDesigner.Targeting.Conditional
{
    [TaskCategory("_Targeting")]
    public class TargetInRadius : BehaviorDesigner.Runtime.Tasks.Conditional
    {
        [SerializeField] private SharedStateBehavior currentBehavior;
        [SerializeField] private SharedFloat radius;
        
        private EnemyStateBehaviour enemyStateBehaviour;
        
        public override void OnStart()
        {
            // The cast is redone on each start and throws if the shared behaviour is not an
            // EnemyStateBehaviour.
            enemyStateBehaviour = (EnemyStateBehaviour) currentBehavior.Value;
            
        }

        public override TaskStatus OnUpdate()
        {
            // Both the Target property and its value may be null, and either case fails.
            if (enemyStateBehaviour.Target?.Value == null)
            {
                return TaskStatus.Failure;
            }

            float distance = Vector3.Distance(enemyStateBehaviour.transform.position, enemyStateBehaviour.Target.Value.position);
            // With radius 4, a target exactly 4 units away passes and one 5 units away fails.
            if (distance > radius.Value)
            {
                return TaskStatus.Failure;
            }

            return TaskStatus.Success;
        }
    }
}
