/*
 * Spawns an expandable circle at the shared position transform, aimed along the unit direction
 * from that position toward the boss's target. The FinalBoss reference is set in the inspector,
 * while the pool comes from the DI container.
 */
using Actors.Enemies.Bosses;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using BehaviourDesigner.StateBehavior.Action;
using UnityEngine;
using Zenject;

namespace BehaviourDesigner.StateBehavior.Action
{
    [TaskCategory("_Actors/FinalBoss")]
    public class SpawnExpandableCircle : global::BehaviorDesigner.Runtime.Tasks.Action
    {
        private FinalBossExpandableCircle.Pool pool;
        
        [SerializeField]
        private SharedContainer currentDiContainer;
        [SerializeField]
        private FinalBoss finalBoss;
        [SerializeField]
        private SharedTransform position;


        public override void OnAwake()
        {
            pool = currentDiContainer.Value.Resolve<FinalBossExpandableCircle.Pool>();
        }

        public override void OnStart()
        {
            // If the target sits exactly at that position the difference is zero, and Unity's
            // normalized then returns a zero vector.
            var direciton = finalBoss.Target.Value.transform.position - position.Value.position;
            pool.Spawn(position.Value.position, direciton.normalized);
            base.OnStart();
        }
    }
}
