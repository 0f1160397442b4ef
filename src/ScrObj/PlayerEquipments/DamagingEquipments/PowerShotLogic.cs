/*
 * Fires a power shot by spawning a pooled arrow at the given position, passing the player, the
 * ultimate and the ultimate's value for its DamageAreaId.
 */
using Projectiles.Arrows;
using Unity.Mathematics;
using UnityEngine;

namespace ScrObj.PlayerEquipments.DamagingEquipments
{
    [CreateAssetMenu(fileName = "PowerShotLogic", menuName = "PlayerEquipments/Weapon/BowLogic/PowerShotLogic")]
    public class PowerShotLogic : ScriptableObject
    {
        public void Shoot(PowerShotArrow.Pool arrowPool, Vector2 position, GameObject player, PowerShotUltimate ultimate)
        {
            arrowPool.Spawn(position, player, ultimate, ultimate.GetValue(ultimate.DamageAreaId));
        }
    }
}
