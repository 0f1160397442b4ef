/*
 * Equipment asset that describes a weapon: its animator controller, its rotation and preparation
 * flags, the charge-attack force range and a trail asset. It also holds the ShootLogic asset,
 * which decides what projectile an attack spawns.
 */
using ScrObj.PlayerEquipments.DamagingEquipments.ShootLogic;
using UnityEngine;

namespace ScrObj.PlayerEquipments.DamagingEquipments
{
    [CreateAssetMenu(fileName = "Weapon0", menuName = "PlayerEquipments/Weapon")]
    public class Weapon : DamagingEquipment
    {
        [SerializeField] protected RuntimeAnimatorController animatorController;
        [SerializeField] protected bool isRotated;
        [SerializeField] protected bool isFirstPreparingSame;
        [SerializeField] protected float minChargeAttackForce;
        [SerializeField] protected float maxChargeAttackForce;
        [SerializeField] protected WeaponTrail trail;
        [SerializeField] private ShootLogic.ShootLogic shootLogic;
        
        public RuntimeAnimatorController AnimatorController => animatorController;
        public bool IsRotated => isRotated;
        public bool IsFirstPreparingSame => isFirstPreparingSame;
        public float MinChargeAttackForce => minChargeAttackForce;
        public float MaxChargeAttackForce => maxChargeAttackForce;
        public WeaponTrail Trail => trail;

        /// <summary>
        /// Every Weapon asset reports itself as primary equipment.
        /// </summary>
        public override bool IsPrimary => true;
        public ShootLogic.ShootLogic ShootLogic => shootLogic;
    }
}
