/*
 * Shoot logic that throws one KnifeProjectile along the current target direction, with the stats
 * manager's damage and flyTime as its lifetime. Extra penetration is rolled only when the owner is
 * a player whose weapon ultimate is a KnifeThrowUltimate, using that ultimate's PenetrationChance.
 */
using Managers.Target;
using System.Collections.Generic;
using UnityEngine;
using Zenject;

namespace ScrObj.PlayerEquipments.DamagingEquipments.ShootLogic
{
    [CreateAssetMenu(fileName = "KnifeLogic", menuName = "PlayerEquipments/Bow/ShootLogic/KnifeLogic")]
    public class ThrowKnife : ShootLogic
    {
        [SerializeField] private int penetrationCount = 100;
        [SerializeField] private float interval;
        [SerializeField] private int maxKnifeCount;
        [SerializeField] private float flyTime;

        public float Interval => interval;
        public int MaxKnifeCount => maxKnifeCount;

        public override IEnumerable<Projectiles.Projectile> Shoot(TargetManager targetManager,
            IFactory<Vector2, Projectiles.Projectile> projectileFactory,
            GameObject owner, Managers.StatsManager statsManager)
        {
            var projectile = projectileFactory.Create(owner.transform.position).GetComponent<KnifeProjectile>();
            var player = owner.GetComponent<PlayerStateBehaviour>();
            if (player != null)
            {
                var knifeThrowUltimate = player.UltimateManager.WeaponUltimate as KnifeThrowUltimate;
                // Range(1, 101) yields 1 to 100, so a chance of 30 succeeds on 30 of 100 throws.
                // On failure, the projectile keeps its own penetration count.
                if (knifeThrowUltimate is not null && Random.Range(1, 101) <= knifeThrowUltimate.PenetrationChance)
                {
                    projectile.PenetrationCount = penetrationCount;
                }
            }

            projectile.DamageAdditive = statsManager.Damage.Value;
            projectile.SetDirection(targetManager.Direction.Value, flyTime, owner);
            return new[] { projectile };
        }
    }
}
