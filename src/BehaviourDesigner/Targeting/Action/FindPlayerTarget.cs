/*
 * Searches a circle around this object for a player collider and publishes the result to a
 * reactive Target and to three shared variables. OnUpdate fails when no player is found.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using Managers.Target;
using UnityEngine;

namespace BehaviourDesigner.Targeting.Action
{
    [TaskCategory("_Targeting")]
    public class FindPlayerTarget : BehaviorDesigner.Runtime.Tasks.Action, ITargetFinder<PlayerStateBehaviour>
    {
        public SharedTransform Transform;
        public SharedGameObject GameObject;
        public SharedPlayer Player;
  
        public TransformReactiveProperty Target { get; } = new TransformReactiveProperty();

        public float OverlapRadius;
        public LayerMask Layer;

        public override TaskStatus OnUpdate()
        {
            var player = TryFindTarget(transform.position);
            if (player == null)
            {
                return TaskStatus.Failure;
            }
            // On success the task returns the base OnUpdate result.
            return base.OnUpdate();
        }

        public PlayerStateBehaviour TryFindTarget(Vector2 ownerPosition)
        {
            // OverlapCircle returns a single collider on Layer within OverlapRadius, and only that
            // one collider is checked for a player.
            Collider2D target = Physics2D.OverlapCircle(ownerPosition, OverlapRadius, Layer);

            if (target)
            {
                target.TryGetComponent(out PlayerStateBehaviour playerStateBehaviour);
                if (playerStateBehaviour)
                {
                    // All four outputs are set together on success and cleared together on
                    // failure, so after each call they describe the same result.
                    Target.Value = target.transform;
                    Transform.Value = target.transform;
                    GameObject.Value = target.gameObject;
                    Player.Value = playerStateBehaviour;

                    return playerStateBehaviour;
                }
            }

            Target.Value = null;
            Transform.Value = null;
            GameObject.Value = null;
            Player.Value = null;

            return null;
        }
    }
}
