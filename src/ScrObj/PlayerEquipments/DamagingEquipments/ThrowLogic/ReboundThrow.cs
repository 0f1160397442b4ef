/*
 * Throws a rebound axe from the owner's position, relays its hits to the player's special-hit
 * stream, and sends it toward the current target for the ultimate's movement duration.
 */
using Managers.Target;
using Projectiles.AxeProjectile;
using UniRx;
using UnityEngine;
using Zenject;

namespace ScrObj.PlayerEquipments.DamagingEquipments.ThrowLogic
{
    [CreateAssetMenu(fileName = "ReboundThrowLogic", menuName = "PlayerEquipments/Weapon/ThrowLogic/Rebound")]
    public class ReboundThrow : ReboundThrowLogic
    {
        public override ReboundAxeProjectile Throw(TargetManager targetManager, IFactory<Vector2, ReboundAxeProjectile> projectileFactory, GameObject owner, Weapon weapon)
        {
            var player = owner.GetComponent<PlayerStateBehaviour>();
            var axeProjectile = projectileFactory.Create(owner.transform.position).GetComponent<ReboundAxeProjectile>();
            axeProjectile.Weapon = weapon;
            
            // The owner must carry PlayerStateBehaviour, the target manager must be a
            // PlayerTargetManager and the weapon ultimate a ReboundThrowUltimate, or a null
            // reference throws below.
            var playersTargetManager = targetManager as PlayerTargetManager;
            var reboundUltimate = player.UltimateManager.WeaponUltimate as ReboundThrowUltimate;
            // The relay ends at OnDispose or when the projectile is destroyed, whichever comes
            // first.
            axeProjectile.OnHit
                .TakeUntil(axeProjectile.OnDispose)
                .Subscribe(x => player.OnSpecialHit.OnNext(x))
                .AddTo(axeProjectile);
            axeProjectile.SetDirection(playersTargetManager.Target.Value, 
                reboundUltimate.MovementDuration,
                owner);

            return axeProjectile;
        }
    }
}
