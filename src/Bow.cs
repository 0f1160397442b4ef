/*
 * Secondary ranged equipment asset that adds shooting logic, aim distance, an auto-fire flag and a
 * charged sprite on top of the shared damage settings.
 */
using Models;
using ScrObj.PlayerEquipments.DamagingEquipments.ShootLogic;
using UnityEngine;

[CreateAssetMenu(fileName = "Bow0", menuName = "PlayerEquipments/Bow")]
public class Bow : DamagingEquipment
{
    [SerializeField] private ShootLogic shootLogic;
    [SerializeField] private float aimDistance;
    [SerializeField] private bool isAuto;
    [Space]
    [SerializeField] protected Sprite chargedSprite;
    public Sprite ChargedSprite => chargedSprite;
    public bool IsAuto => isAuto;
    public ShootLogic ShootLogic => shootLogic;
    /// <summary>
    /// Reports this bow as non-primary, which is what separates it from BowWeapon.
    /// </summary>
    public override bool IsPrimary => false;
    public float AimDistance => aimDistance;
}
