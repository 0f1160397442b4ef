/*
 * A behaviour tree action that moves this object onto a randomly chosen direct child of the
 * container.
 */
using BehaviorDesigner.Runtime.Tasks;
using BehaviorDesigner.Runtime;
using UnityEngine;

namespace BehaviourDesigner.StateBehavior.Action
{
    [TaskCategory("_StateBehavior")]
    public class TeleportToRandomTransformInside : BehaviorDesigner.Runtime.Tasks.Action
    {
        [SerializeField] private SharedTransform container;

        public override void OnStart()
        {
            // Does nothing when the container is unset or has no children.
            if (container.Value != null && container.Value.childCount > 0)
            {
                // The integer overload excludes the upper bound, so 3 children give index 0, 1 or
                // 2.
                int randomIndex = Random.Range(0, container.Value.childCount);
                transform.position = container.Value.GetChild(randomIndex).position;
            }

            base.OnStart();
        }
    }
}
