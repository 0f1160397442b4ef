/*
 * Holds the settings for a rebound throw: the ReboundThrowLogic asset, plus speed, duration,
 * search radius and damage values that it exposes read-only. The rebound count and crit chance
 * come from upgrades.
 */
using Managers;
using Managers.Target;
using ScrObj.PlayerEquipments.DamagingEquipments.ThrowLogic;
using Communicate;
using Models;
using UniRx;
using UnityEngine;
using Zenject;
using Projectiles;
using System.Collections.Generic;
using UnityEngine.Serialization;

namespace ScrObj.PlayerEquipments.DamagingEquipments
{
    [CreateAssetMenu(fileName = "ThrowUltimate0", menuName = "Weapon ultimates/Rebound Throw")] 
    public class ReboundThrowUltimate : WeaponUltimate 
    {
        [SerializeField] private ReboundThrowLogic throwLogic;
        [SerializeField] private int reboundCount;
        [SerializeField] protected float rotationSpeed;
        [SerializeField] protected float movementDuration;
        [SerializeField] protected float damageMultiplier;
        [SerializeField] private float searchRadius;
        [SerializeField] private float flySpeed;
        [SerializeField] private float flySpeedModifier;

        private const string ReboundCountId = "ReboundCount";
        private const string CritChanceId = "CritChance";
        public override List<UltimateUpgradeData> UniqueDefaultDatas => new List<UltimateUpgradeData>()
        {
            new (ReboundCountId),
            new (CritChanceId)

        };

        public ReboundThrowLogic ThrowLogic => throwLogic;
        /// <summary>
        /// The cast truncates, so an upgrade value of 2.9 gives two rebounds.
        /// </summary>
        public int ReboundCount => (int)GetValue(ReboundCountId);
        public float CritChance => GetValue(CritChanceId);
        public float RotationSpeed => rotationSpeed;
        public float MovementDuration => movementDuration;
        public float DamageMultiplier => damageMultiplier;
        public float SearchRadius => searchRadius;
        public float FlySpeed => flySpeed;
        public float FlySpeedModifier => flySpeedModifier;
        public override float GetValueForLevel(int level)
        {
            // Starts from damageMultiplier at level 1 and adds dpo for each level above it, so
            // level 4 adds three times dpo.
            return damageMultiplier + dpo * (level - 1);
        }
    }
}
