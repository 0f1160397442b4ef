/*
 * Abstract asset base for axe throw strategies: Throw creates and launches an axe projectile using
 * targeting, input, stats, the ultimate and a throw distance.
 */
using Managers;
using Managers.Target;
using Projectiles.AxeProjectile;
using UnityEngine;
using Zenject;

namespace ScrObj.PlayerEquipments.DamagingEquipments.ThrowLogic
{
    public abstract class ThrowLogic : ScriptableObject
    {
        public abstract AxeProjectile Throw(TargetManager targetManager, PlayerInputManager playerInputManager, IFactory<Vector2, AxeProjectile> projectileFactory, GameObject owner, StatsManager statsManager, WeaponUltimate ultimate, float distance);
    }
}
