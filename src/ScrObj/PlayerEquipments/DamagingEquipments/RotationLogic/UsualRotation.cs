/*
 * Spawns one rotated projectile at the owner's position, assigns the weapon, and gives it a zero
 * direction for the length of the owner's rotate ultimate before starting its rotation.
 */
using Managers;
using Managers.Target;
using Projectiles.RotatedProjectile;
using UnityEngine;
using Zenject;

namespace ScrObj.PlayerEquipments.DamagingEquipments.RotationLogic
{
    [CreateAssetMenu(fileName = "UsualRotationLogic0", menuName = "PlayerEquipments/Weapon/RotationLogic/Usual")]
    public class UsualRotation : RotationLogic
    {
        public override RotatedProjectile Rotate(TargetManager targetManager, PlayerInputManager playerInputManager, IFactory<Vector2, RotatedProjectile> projectileFactory, GameObject owner, StatsManager statsManager, Weapon weapon)
        {
            var ultimate = owner.GetComponent<PlayerStateBehaviour>().UltimateManager.WeaponUltimate;
            // The owner's weapon ultimate has to be a RotateUltimate, because its Duration is read
            // below.
            RotateUltimate rotateUltimate = ultimate as RotateUltimate;
            
            var rotatedProjectile = projectileFactory
                .Create(owner.transform.position)
                .GetComponent<RotatedProjectile>();
            rotatedProjectile.Weapon = weapon;
            // Zero vector for the direction, with the ultimate's Duration as the time value.
            rotatedProjectile.SetDirection(Vector3.zero, rotateUltimate.Duration, owner);
            rotatedProjectile.Rotate();
            return rotatedProjectile;
        }
    }
}
