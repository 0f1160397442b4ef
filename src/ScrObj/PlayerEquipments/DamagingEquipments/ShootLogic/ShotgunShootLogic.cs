/*
 * Fires a fan of arrows spread across maxAngle degrees and centred on the aim direction. Each
 * arrow is spawned at the owner's position with stat damage and lifetime arrowLifeTime. The number
 * of arrows comes from the angle step, not directly from projectileCount.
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
    [CreateAssetMenu(fileName = "ShotgunShootLogic", menuName = "PlayerEquipments/Bow/ShootLogic/Shotgun", order = 0)]
    public class ShotgunShootLogic : ShootLogic
    {
        [SerializeField]
        private int maxAngle = 30;
        [SerializeField]
        private int projectileCount;
        [SerializeField]
        private float arrowLifeTime = 2f;
        
        /// <summary>
        /// Reused across calls and cleared at the start of each Shoot.
        /// </summary>
        private readonly List<Vector2> moveVectors = new List<Vector2>();

        public override IEnumerable<Projectile> Shoot(TargetManager targetManager, IFactory<Vector2, Projectile> projectileFactory, GameObject owner,
            StatsManager statsManager)
        {
            // Integer division, clamped to at least 1. maxAngle 30 with 3 projectiles gives step
            // 10, so the angles are -15, -5, 5 and 15 around the aim, which is 4 arrows. A
            // projectileCount of 0 is treated as 1.
            int stepAngle = Mathf.Max(1, maxAngle / Mathf.Max(1, projectileCount));
            
            moveVectors.Clear();
            Vector2 direction = targetManager.Direction.Value.normalized;
            float tangens = Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg;
            // maxAngle / 2 is integer division, so an odd maxAngle such as 31 spreads only 15
            // degrees each way.
            float startAngle = tangens - maxAngle / 2;
            float endAngle = tangens + maxAngle / 2;
            for (float angle = startAngle; angle <= endAngle; angle += stepAngle)
            {
                float angleValue = (angle + 90) * Mathf.Deg2Rad;
                // sin(a+90°) = cos a and -cos(a+90°) = sin a, so this is the unit vector (cos a,
                // sin a) at angle a.
                var moveVector = new Vector3(Mathf.Sin(angleValue), -Mathf.Cos(angleValue));
                moveVectors.Add(moveVector);
            }

            var projectiles = new List<PlayerArrow>();
            foreach (Vector2 moveVector in moveVectors)
            {
                var arrow = projectileFactory
                                .Create(owner.transform.position)
                                .GetComponent<PlayerArrow>();
                arrow.DamageAdditive = statsManager.Damage.Value;
                arrow.SetDirection(moveVector, arrowLifeTime, owner.transform.gameObject);
                projectiles.Add(arrow);
            }
            return projectiles;
        }
    }
}
