/*
 * Abstract asset base for rebound throws: Throw creates and launches a rebounding axe projectile
 * for an owner and weapon.
 */
using Managers.Target;
using Projectiles.AxeProjectile;
using UnityEngine;
using Zenject;

namespace ScrObj.PlayerEquipments.DamagingEquipments.ThrowLogic
{
    public abstract class ReboundThrowLogic : ScriptableObject
    {
        public abstract ReboundAxeProjectile Throw(TargetManager targetManager, IFactory<Vector2, ReboundAxeProjectile> projectileFactory, GameObject owner, Weapon weapon);
    }
}
