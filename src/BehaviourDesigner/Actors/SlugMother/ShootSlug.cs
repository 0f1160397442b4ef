/*
 * When the task starts, it fires one pooled slug bubble from the slug mother's attack point toward
 * her target, passing her game object along.
 */
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;
using BehaviorDesigner.Runtime;

namespace BehaviourDesigner.Actors.SlugMother
{
    [TaskCategory("_Actors/Slug Mother")]
    public class ShootSlug : BehaviorDesigner.Runtime.Tasks.Action
    {
        [SerializeField] private global::SlugMother slugMother;
        [SerializeField] private SharedContainer container;

        public override void OnStart()
        {
            var smallBubblePool = container.Value.Resolve<SlugBubble.Pool>();
            // The direction is normalized after ResetZAxis on both positions and is measured from
            // the mother's transform, not the attack point.
            smallBubblePool.Spawn(slugMother.AttackPoint.position,
                (slugMother.Target.Value.position.ResetZAxis() - slugMother.transform.position.ResetZAxis()).normalized,
                slugMother.gameObject);
            
            base.OnStart();
        }
    }
}
