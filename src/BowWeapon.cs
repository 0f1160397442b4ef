/*
 * Primary ranged weapon asset. It has the same fields as Bow plus a WeaponUltimate reference, and
 * it reports itself as primary.
 */
using ScrObj.PlayerEquipments.DamagingEquipments.ShootLogic;
using UnityEngine;

[CreateAssetMenu(fileName = "BowWeapon", menuName = "PlayerEquipments/BowWeapon")]
public class BowWeapon : DamagingEquipment
{
    [SerializeField] private ShootLogic shootLogic;
    /// <summary>
    /// Exposed through Ultimate. The field is protected, so subclasses can also read it directly.
    /// </summary>
    [SerializeField] protected WeaponUltimate ultimate;
    [SerializeField] private float aimDistance;
    [SerializeField] private bool isAuto;
    [Space]
    [SerializeField] protected Sprite chargedSprite;
    public Sprite ChargedSprite => chargedSprite;
    public bool IsAuto => isAuto;
    public ShootLogic ShootLogic => shootLogic;
    public WeaponUltimate Ultimate => ultimate;
    public override bool IsPrimary => true;
    public float AimDistance => aimDistance;
}
