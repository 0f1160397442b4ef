/*
 * When the task starts, it spawns one pooled following sphere near this object.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;
using Zenject;

namespace BehaviourDesigner.StateBehavior.Action
{
    [TaskCategory("_Actors/FinalBoss")]
    public class ShootFollowingSkull : BehaviorDesigner.Runtime.Tasks.Action
    {
        [SerializeField] private SharedStateBehavior currentBehavior;
        [SerializeField] private SharedContainer currentDiContainer;
        
        private LykhoFollowingSphere.Pool pool;
        
        public override void OnAwake()
        {
            pool = currentDiContainer.Value.Resolve<LykhoFollowingSphere.Pool>();
        }

        public override void OnStart()
        {
            // Normalizing the random point moves it to the unit circle's edge, so the offset has
            // length 1 rather than anywhere from 0 to 1.
            pool.Spawn((Vector2)transform.position + Random.insideUnitCircle.normalized);
        }
    }
}
