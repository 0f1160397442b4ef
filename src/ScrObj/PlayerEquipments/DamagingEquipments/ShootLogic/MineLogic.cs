/*
 * Shoot logic that places one MineTrap at the owner's position. A Miner owner sets the mine's
 * diameter, magnet diameter and stun duration. The damage comes from the stats manager, and
 * explosionTime is passed as the lifetime argument along with a zero direction.
 */
using Managers.Target;
using Projectiles;
using System.Collections.Generic;
using UnityEngine;
using Zenject;

namespace ScrObj.PlayerEquipments.DamagingEquipments.ShootLogic
{
    [CreateAssetMenu(fileName = "MineLogic", menuName = "PlayerEquipments/Bow/ShootLogic/MineLogic")]
    public class MineLogic : ShootLogic
    {
        [SerializeField] private float diameter;
        [SerializeField] private float explosionTime;
        [SerializeField] private float interval;
        [SerializeField] private int maxMineCount;
        
        /// <summary>
        /// MaxMineCount, Diameter and Interval are only exposed here; each Shoot call places
        /// exactly one mine.
        /// </summary>
        public int MaxMineCount => maxMineCount;
        public float Diameter => diameter;
        public float Interval => interval;

        public override IEnumerable<Projectiles.Projectile> Shoot(TargetManager targetManager,
            IFactory<Vector2, Projectiles.Projectile> projectileFactory, GameObject owner, Managers.StatsManager statsManager)
        {
            var projectile = projectileFactory.Create(owner.transform.position).GetComponent<MineTrap>();
            if (owner.GetComponent<PlayerStateBehaviour>() is Miner miner)
            {
                projectile.Diameter = miner.Diameter.Value;
                projectile.MagnetDiameter = miner.MagnetDiameter.Value;
                projectile.StunDuration = miner.StunDuration.Value;
            }

            projectile.DamageAdditive = statsManager.Damage.Value;
            projectile.SetDirection(Vector3.zero, explosionTime, owner);

            return new[] { projectile };
        }
    }
}
