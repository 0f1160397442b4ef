/*
 * Picks the player's target from the colliders on the layer within the radius of the owner. It
 * keeps those inside the aim-help cone around the player's raw aim direction that are damageable
 * and targetable, then takes the one nearest the player. The result is stored in Target and
 * returned.
 */
using System.Linq;
using Communicate;
using UnityEngine;
using Zenject;

namespace Managers.Target
{
    public class PlayerTargetFinder : ITargetFinder<Transform>
    {
        public TransformReactiveProperty Target { get; } = new();
        private readonly float overlapRadius;
        private readonly LayerMask layer;

        private PlayerStateBehaviour player;
        private PlayerAimHelper aimHelper;

        [Inject]
        private void Init(PlayerStateBehaviour player, PlayerAimHelper aimHelper)
        {
            this.player = player;
            this.aimHelper = aimHelper;
        }

        public PlayerTargetFinder(float overlapRadius, LayerMask layer)
        {
            this.overlapRadius = overlapRadius;
            this.layer = layer;
        }

        public Transform TryFindTarget(Vector2 ownerPosition)
        {
            Vector3 playerPosition = player.transform.position;

            // The raw input direction is used, so the cone follows the player's input rather than
            // an auto-aimed direction.
            Vector2 rawDirection = player.TargetManager.GetRawDirection();

            Collider2D target = Physics2D.OverlapCircleAll(ownerPosition, overlapRadius, layer).Where(target =>
            {
                // The vector is normalized so that the dot product checked in IsUseHelp equals the
                // cosine of the angle.
                Vector2 vectorToTarget = (target.transform.position.ToVector2() - ownerPosition).normalized;
                return aimHelper.IsUseHelp(vectorToTarget, rawDirection);
            }).Where(target =>
            {
                return target.TryGetComponent(out IDamagable damagable) && damagable.IsTargetable;
            }).OrderBy(collider => Vector2.Distance(new Vector2(playerPosition.x, playerPosition.y), collider.transform.position)).FirstOrDefault();

            // Target is null when no collider passes both filters.
            Target.Value = target == null ? null : target.transform;
            return Target.Value;
        }
    }
}
