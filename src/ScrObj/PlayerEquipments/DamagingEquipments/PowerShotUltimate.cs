/*
 * Configures a single charged arrow. Shoot stores the player as damager and spawns one
 * PowerShotArrow from the pool along the current target direction, passing this asset and the
 * DamageAreaSize upgrade value. GetDamageData builds hit data from the damage and crit-chance
 * upgrades, together with the serialized CritMultiplier.
 */
using System.Collections.Generic;
using Communicate;
using Models;
using Projectiles.Arrows;
using UnityEngine;
using Zenject;

namespace ScrObj.PlayerEquipments.DamagingEquipments
{
    [CreateAssetMenu(fileName = "PowerShotUltimate", menuName = "Weapon ultimates/Power Shot Ultimate")]
    public class PowerShotUltimate: WeaponUltimate
    {
        [SerializeField] private float damageAreaSize;
        [SerializeField] private float arrowSpeed;
        [SerializeField] private float Damage;
        [SerializeField] private float CritChance;
        [SerializeField] protected float damagePerLevel = 3;
        [SerializeField] private float CritMultiplier;
        [SerializeField] private float chargeTime;
        
        private const string DamageAreaSizeId = "DamageAreaSize";
        private const string CritChanceId = "CritChance";
        
        private ICommunicate damager;

        public string DamageAreaId => DamageAreaSizeId;

        public override List<UltimateUpgradeData> UniqueDefaultDatas => new List<UltimateUpgradeData>()
        {
            new(DamageAreaSizeId),
            new(CritChanceId)
        };

        public float ArrowSpeed => arrowSpeed;
        /// <summary>
        /// Returns the serialized field, while Shoot passes the upgrade value for the same area to
        /// the arrow.
        /// </summary>
        public float DamageAreaSize => damageAreaSize;
        public float ChargeTime => chargeTime;

        public void Shoot(PowerShotArrow.Pool arrowPool, Managers.Target.TargetManager targetManager, PlayerStateBehaviour player)
        {
            damager = player;
            arrowPool.Spawn(targetManager.Direction.Value, player.gameObject, this, GetValue(DamageAreaSizeId)).gameObject.SetActive(true);
        }

        public DamageData GetDamageData(Color color, Vector2 position, bool inInterrupt,
            IDamagable target, Models.DamageSource damageSource, StateReactionType stateReactionType = StateReactionType.Default,
            Vector2 attackDirection = default)
        {
            // The crit chance comes from the CritChance upgrade, not from the serialized
            // CritChance field.
            return new DamageData(GetValue(DamageId), GetValue(CritChanceId), CritMultiplier, color, position, inInterrupt, target, damager,
                stateReactionType, attackDirection, true, null, damageSource);
        }

        public override float GetValueForLevel(int level)
        {
            // Grows linearly from the serialized base: Damage 10, damagePerLevel 3 and level 3
            // give 10 + 3 × 2 = 16, and level 1 returns the base.
            return Damage + damagePerLevel * (level - 1);
        }
    }
}
