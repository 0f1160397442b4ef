/*
 * Spawns a damage area at this object's position when the task starts, flagged by which side of it
 * the enemy's target stands on. Nothing spawns if the shared state behaviour is not an
 * EnemyStateBehaviour.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using BehaviourDesigner.StateBehavior.Action;
using UnityEngine;
using Zenject;

namespace BehaviourDesigner.StateBehavior.Action
{
    [TaskCategory("_Actors/FinalBoss")]
    public class SpawnDamageArea : global::BehaviorDesigner.Runtime.Tasks.Action
    {
        private FinalBossDamageArea.Pool pool;


        [SerializeField]
        private SharedContainer currentDiContainer;
        [SerializeField]
        private SharedStateBehavior currentStateBehavior;
        


        public override void OnAwake()
        {
            pool = currentDiContainer.Value.Resolve<FinalBossDamageArea.Pool>();
        }

        public override void OnStart()
        {
            var enemy = currentStateBehavior.Value as EnemyStateBehaviour;
            // The cast to object makes this a plain reference check on the result of the as-cast,
            // bypassing Unity's overloaded equality.
            if ((object) enemy != null)
            {
                // Right side means the target's x is strictly greater, so an equal x counts as not
                // right.
                var isRightSide = enemy.Target.Value.position.x > transform.position.x;
                pool.Spawn(transform.position, isRightSide);
            }
            base.OnStart();
        }
    }
}
