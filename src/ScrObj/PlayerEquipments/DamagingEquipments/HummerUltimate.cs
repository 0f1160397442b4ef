/*
 * Deals an instant area hit around the player's attack point. Slam collects every collider on the
 * Enemy and GhostEnemy layers within radius and damages each one with data from the player's
 * stats, scaled by damageModifier.
 */
using System;
using System.Linq;
using Communicate;
using Models;
using UnityEngine;
using Zenject;

namespace ScrObj.PlayerEquipments.DamagingEquipments
{
    [CreateAssetMenu(fileName = "HummerUltimate", menuName = "Weapon ultimates/Hummer Ultimate")]
    public class HummerUltimate: WeaponUltimate
    {
        [SerializeField] protected float damageModifier = 1;
        [SerializeField] protected float radius = 1.5f;

        public void Slam(HummerSplash.Pool splashPool, PlayerStateBehaviour player)
        {
            var position = player.AttackPoint.position;
            var enemies = Physics2D.OverlapCircleAll(position, radius, LayerMask.GetMask("Enemy", "GhostEnemy"))
                .Select(collider => collider.GetComponent<StateBehaviour>())
                .ToList();
            foreach (var enemy in enemies)
            {
                // The vector points from the attack point to the enemy and is passed as the attack
                // direction.
                var direction = (Vector2)(enemy.transform.position - position);
                
                var data = player.StatsManagerPlayer.GetDamageData(ColorStorage.Effects.White, position,
                    true, enemy, StateReactionType.Default, direction, DamageSource.Ultimate);
                data.Value *= damageModifier;
                // Math.Round uses banker's rounding, so 10 × 1.25 = 12.5 becomes 12, while 13.5
                // becomes 14.
                data.Value = (float)Math.Round(data.Value);
                enemy.DealDamage(data);
            }
        }
    }
}
