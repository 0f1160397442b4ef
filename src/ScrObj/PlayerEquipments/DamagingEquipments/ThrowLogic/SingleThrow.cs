/*
 * Throws one axe from the owner's position along the aim direction. It travels distance units over
 * the ThrowUltimate's MovementDuration. Its added damage is derived from the owner's secondary
 * weapon when that is a bow.
 */
using Managers;
using Managers.Target;
using Projectiles.AxeProjectile;
using UnityEngine;
using Zenject;

namespace ScrObj.PlayerEquipments.DamagingEquipments.ThrowLogic
{
    [CreateAssetMenu(fileName = "SingleThrowLogic0", menuName = "PlayerEquipments/Weapon/ThrowLogic/Single", order = 0)]
    public class SingleThrow : ThrowLogic
    {
        public override AxeProjectile Throw(TargetManager targetManager, PlayerInputManager playerInputManager, IFactory<Vector2, AxeProjectile> projectileFactory, GameObject owner, StatsManager statsManager, WeaponUltimate ultimate, float distance)
        {
            AxeProjectile axeProjectile = projectileFactory
                .Create(owner.transform.position)
                .GetComponent<AxeProjectile>();
            // The ultimate passed in has to be a ThrowUltimate, because its MovementDuration is
            // read below.
            var throwUltimate = ultimate as ThrowUltimate;

            var boofView = owner.GetComponent<PlayerStateBehaviour>().Inventory.SecondaryWeaponView.Value;
            var level = boofView.Level;
            // Only a BowView sets damage here; any other view leaves DamageAdditive as the
            // projectile has it.
            switch (boofView)
            {
                case BowView bowView:
                    var damage = bowView.Bow.Damage;
                    var damageModPerLevel = bowView.Bow.DamageModPerLevel;
                    // Damage grows linearly from level 1: damage 10, level 3 and mod 0.2 give 10 +
                    // 10 × 0.4 = 14.
                    axeProjectile.DamageAdditive = damage + damage * ((level - 1) * damageModPerLevel);
                    break;
            }

            var distanceVector = targetManager.Direction.Value;
            // Normalizing first makes the throw length equal distance whatever the aim vector's
            // magnitude.
            axeProjectile.SetDirection(distanceVector.normalized * distance, throwUltimate.MovementDuration, owner);
            return axeProjectile;
        }
    }
}
