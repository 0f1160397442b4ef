/*
 * Abstract asset base for rotation strategies: Rotate builds a spinning projectile from targeting,
 * input, factory, owner, stats and weapon, and returns it.
 */
using Managers;
using Managers.Target;
using UnityEngine;
using Zenject;

namespace ScrObj.PlayerEquipments.DamagingEquipments.RotationLogic
{
    public abstract class RotationLogic : ScriptableObject
    {
        public abstract Projectiles.RotatedProjectile.RotatedProjectile Rotate(TargetManager targetManager, PlayerInputManager playerInputManager, IFactory<Vector2, Projectiles.RotatedProjectile.RotatedProjectile> projectileFactory, GameObject owner, StatsManager statsManager, Weapon weapon);
    }
}
