/*
 * A behaviour tree action that places an enemy on a circle around its target. It does nothing for
 * behaviours that are not EnemyStateBehaviour.
 */
using BehaviorDesigner.Runtime.Tasks;
using BehaviorDesigner.Runtime;
using UnityEngine;

namespace BehaviourDesigner.StateBehavior.Action
{
    [TaskCategory("_StateBehavior")]
    public class TeleportToTarget : BehaviorDesigner.Runtime.Tasks.Action
    {
        [SerializeField]
        private SharedFloat teleportRadiusDistance;
        
        [SerializeField]
        private SharedStateBehavior currentBehavior;

        public override void OnStart()
        {
            var enemyBehavior = currentBehavior.Value as EnemyStateBehaviour;
            if (enemyBehavior != null)
            {
                // The normalized direction puts the new position exactly teleportRadiusDistance
                // from the target, for example 3 units away for a radius of 3. z becomes 0 through
                // the Vector2 conversion.
                transform.position = enemyBehavior.Target.Value.transform.position.ToVector2() + 
                                     (Random.insideUnitCircle.normalized * teleportRadiusDistance.Value);
            }

            base.OnStart();
        }
    }
}
