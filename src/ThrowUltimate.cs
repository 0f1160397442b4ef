/*
 * A throw ultimate asset that exposes a ThrowLogic and throw tuning values, with damage rising
 * linearly with level.
 */
using ScrObj.PlayerEquipments.DamagingEquipments.ThrowLogic;
using UnityEngine;

[CreateAssetMenu(fileName = "ThrowUltimate0", menuName = "Weapon ultimates/Throw")]
public class ThrowUltimate : WeaponUltimate
{
    public ThrowLogic ThrowLogic => throwLogic;
    public float MinChargeThrowDistance => minChargeThrowDistance;
    public float MaxChargeThrowDistance => maxChargeThrowDistance;
    public float RotationSpeed => rotationSpeed;
    public float MovementDuration => movementDuration;
    public float Damage => damage;

    [SerializeField] private ThrowLogic throwLogic;
    [SerializeField] protected float minChargeThrowDistance;
    [SerializeField] protected float maxChargeThrowDistance;
    [SerializeField] protected float rotationSpeed;
    [SerializeField] protected float movementDuration;
    [SerializeField] protected float damage;
    [SerializeField] protected float damagePerLevel = 3;

    /// <summary>
    /// Replaces the base dpn/dpo formula. Level 1 gives the base damage, and damage 10 with the
    /// default 3 per level gives 19 at level 4.
    /// </summary>
    public override float GetValueForLevel(int level) => damage + damagePerLevel * (level - 1);
}
