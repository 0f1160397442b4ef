/*
 * Abstract asset base for shot patterns: Shoot creates projectiles through the given factory for
 * an owner and returns them.
 */
using System.Collections.Generic;
using Managers;
using Managers.Target;
using Projectiles;
using UnityEngine;
using Zenject;

namespace ScrObj.PlayerEquipments.DamagingEquipments.ShootLogic
{
    public abstract class ShootLogic : ScriptableObject
    {
        public abstract IEnumerable<Projectile> Shoot(TargetManager targetManager, IFactory<Vector2, Projectile> projectileFactory, GameObject owner, StatsManager statsManager);
    }
}
