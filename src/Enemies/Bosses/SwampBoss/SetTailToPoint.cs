/*
 * Behavior-tree action that, on start, moves the boss tail to whichever of the manager's tail
 * positions lies closest to the target and then turns the tail to face that target.
 */
using System.Linq;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;
using Component = UnityEngine.Component;
using Task = BehaviorDesigner.Runtime.Tasks.Task;

namespace Enemies.Bosses.SwampBoss
{
    public class SetTailToPoint : Action
    {
        [SerializeField]
        private MapGraphSwampBossManager bossMapGraph;
        [SerializeField]
        private SmawpBossTail tail;

        public SharedTransform Target;
        
        public override void OnStart()
        {
            // Sorts every tail position by distance to the target's current position and takes the
            // nearest; First throws if TailPositions is empty.
            var tailPosition = bossMapGraph.TailPositions.OrderBy(point => Vector2.Distance(point, 
                    Target.Value.position))
                .First();

            var position = new Vector2(tailPosition.x, tailPosition.y);
            
            tail.SetToPoint(position);
            tail.SetAttackDirection(Target.Value.transform, position.ToVector3());
            
            base.OnStart();
        }
    }
}
