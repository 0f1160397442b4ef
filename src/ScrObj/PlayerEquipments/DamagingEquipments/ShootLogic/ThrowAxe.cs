/*
 * Shoot logic that throws one AxeProjectile from the owner toward the current target direction. It
 * passes an offset and a duration rather than a unit direction.
 */
using Managers.Target;
using Projectiles.AxeProjectile;
using System.Collections.Generic;
using UnityEngine;
using Zenject;

namespace ScrObj.PlayerEquipments.DamagingEquipments.ShootLogic
{
    [CreateAssetMenu(fileName = "ThrowAxe", menuName = "PlayerEquipments/Bow/ShootLogic/ThrowAxe")]
    public class ThrowAxe : ShootLogic
    {
        [SerializeField] private float distance;
        [SerializeField] private float duration;

        public override IEnumerable<Projectiles.Projectile> Shoot(TargetManager targetManager, IFactory<Vector2, Projectiles.Projectile> projectileFactory, GameObject owner, Managers.StatsManager statsManager)
        {
            var projectile = projectileFactory.Create(owner.transform.position).GetComponent<AxeProjectile>();
            var direction = targetManager.Direction.Value;
            // Normalizing first makes the offset's length equal distance, whatever the aim's
            // magnitude: an aim of (3, 4) with distance 10 gives (6, 8).
            projectile.SetDirection(direction.normalized * distance, duration, owner);
            return new[]{projectile};
        }
    }
}
