/*
 * Prepares a batch of arrows for a bow ultimate without launching them. Shoot creates one arrow
 * per interval within shootDuration at the owner's position and deactivates each one before
 * returning the list. ShootInterval exposes the pacing to whatever code releases them.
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
    [CreateAssetMenu(fileName = "QueueUltimateShootLogic", menuName = "PlayerEquipments/Bow/ShootLogic/QueueUltimate",
        order = 0)]
    public class QueueBowUltimateShootLogic : ShootLogic
    {
        [SerializeField]
        private float shootDuration;
        [SerializeField]
        private float shootInterval;

        public float ShootInterval
        {
            get { return shootInterval;}
        }
        
        public override IEnumerable<Projectile> Shoot(TargetManager targetManager, IFactory<Vector2, Projectile> projectileFactory, GameObject owner, StatsManager statsManager)
        {
            var projectiles = new List<Projectile>();
            // Rounded to the nearest whole number: duration 3 and interval 0.5 give 6 arrows, and
            // duration 1 with interval 0.3 gives 3.
            int shootCount = Mathf.RoundToInt(shootDuration / shootInterval);
            for (int i = 0; i < shootCount; i++)
            {
                var arrow = projectileFactory
                                .Create(owner.transform.position)
                                .GetComponent<PlayerArrow>();
                projectiles.Add(arrow);
                // Arrows are returned inactive; this method never activates them or sets their
                // direction.
                arrow.gameObject.SetActive(false);
            }
            return projectiles;
        }
    }
}
