/*
 * Fires one arrow from the owner's position along the normalized aim direction, with stat damage
 * added and lifetime arrowLifeTime, and returns it as a one-item array.
 */
using System.Collections.Generic;
using Managers;
using Managers.Target;
using Projectiles;
using Projectiles.Arrows;
using UnityEngine;
using Zenject;

namespace ScrObj.PlayerEquipments.DamagingEquipments.ShootLogic
{
    [CreateAssetMenu(fileName = "SingleShootLogic", menuName = "PlayerEquipments/Bow/ShootLogic/Single", order = 0)]
    public class SingleShoot : ShootLogic
    {
        [SerializeField]
        private float arrowLifeTime = 2f;

        public override IEnumerable<Projectile> Shoot(TargetManager targetManager, IFactory<Vector2, Projectile> projectileFactory, GameObject owner, StatsManager statsManager)
        {
            var arrow = projectileFactory
                            .Create(owner.transform.position)
                            .GetComponent<PlayerArrow>();
            // Damage is taken from the stats at the moment of the shot.
            arrow.DamageAdditive = statsManager.Damage.Value;
            
            arrow.SetDirection(targetManager.Direction.Value.normalized, arrowLifeTime, owner.transform.gameObject);
            var result = new[]
            {
                arrow
            };
            return result;
        }
    }
}
