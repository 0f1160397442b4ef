/*
 * Looks for a player near an enemy by probing a circle around the owner on the given layer. Each
 * call publishes the found transform, or null, through Target.
 */
using UnityEngine;

namespace Managers.Target
{
    public class EnemyTargetFinder : ITargetFinder<PlayerStateBehaviour>
    {
        public TransformReactiveProperty Target { get; } = new();
        private readonly float overlapRadius;
        private readonly LayerMask layer;

        public EnemyTargetFinder(float overlapRadius, LayerMask layer)
        {
            this.overlapRadius = overlapRadius;
            this.layer = layer;
        }

        public PlayerStateBehaviour TryFindTarget(Vector2 ownerPosition)
        {
            // OverlapCircle returns a single collider. If that collider has no
            // PlayerStateBehaviour, no other collider in range is tried.
            Collider2D target = Physics2D.OverlapCircle(ownerPosition, overlapRadius, layer);
            if (target)
            {
                target.TryGetComponent(out PlayerStateBehaviour playerStateBehaviour);
                if (playerStateBehaviour)
                {
                    Target.Value = target.transform;
                    return playerStateBehaviour;
                }
            }
            // Any miss clears the published target.
            Target.Value = null;
            return null;
        }
    }
}
