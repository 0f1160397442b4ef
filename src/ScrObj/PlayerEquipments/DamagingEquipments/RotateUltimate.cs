/*
 * Configures a rotation ultimate that hands its motion to a RotationLogic asset. The duration, the
 * movement-speed bonus and the extra damage come from upgrades, while the description text is
 * filled from serialized per-level settings.
 */
using ScrObj.PlayerEquipments.DamagingEquipments.RotationLogic;
using System.Collections.Generic;
using Models;
using UnityEngine;
using Zenject;

namespace ScrObj.PlayerEquipments.DamagingEquipments
{
    [CreateAssetMenu(fileName = "RotateUltimate0", menuName = "Weapon ultimates/Rotate")]
    public class RotateUltimate : WeaponUltimate
    {
        [SerializeField] private RotationLogic.RotationLogic rotationLogic;
        [SerializeField] protected float rotationSpeed;
        [SerializeField] protected float duration;
        [SerializeField] protected float durationPerLevel = .5f;
        [SerializeField] protected float pointPerKill;
        [SerializeField] protected float damageInterval = .3f;
        private const string MovementSpeedDamageId = "MovementSpeedAndDamage";
        private const string DurationId = "Duration";
        public override List<UltimateUpgradeData> UniqueDefaultDatas => new List<UltimateUpgradeData>()
        {
            new (MovementSpeedDamageId),
            new (DurationId)
        };
        
        public RotationLogic.RotationLogic RotationLogic => rotationLogic;
        public float RotationSpeed => rotationSpeed;
        public float Duration => GetValue(DurationId);
        public float MovementSpeedIncrement => GetValue(MovementSpeedDamageId);
        public float CritChance => GetValue(DurationId);
        
        /// <summary>
        /// Adds to the base damage upgrade the first value that GetMultipleValue returns for the
        /// movement-speed-and-damage upgrade. That upgrade also feeds MovementSpeedIncrement.
        /// </summary>
        public override float Damage => GetValue(DamageId) + GetMultipleValue(MovementSpeedDamageId, 0);

        public float PointPerKill => pointPerKill;
        public float DamageInterval => damageInterval;

        public override string Description
        {
            get
            {
                // The localized text fills its {0} slot with the value for the current level. A
                // placeholder above {0} would make string.Format throw a FormatException.
                return string.Format(GetRawDescription(), DescriptionValue(ultimateManager.Level));
            }
        }

        public override float DescriptionValue(int level)
        {
            // Only the serialized duration fields feed this value, not the Duration upgrade:
            // duration 3, durationPerLevel 0.5 and level 4 give 3 + 0.5 × 3 = 4.5.
            return duration + durationPerLevel * (level - 1);
        }

        public override string GetRawDescription()
        {
            return Architecture.LocalizationManager.GetText(descriptionLocalizationKey);
        }
    }
}
