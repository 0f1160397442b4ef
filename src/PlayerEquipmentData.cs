/*
 * Serializable flags for which gear a player may wear, plus the ultimate and its trigger slot.
 */
using System;

[Serializable]
public class PlayerEquipmentData
{
    public bool CanWearShield;
    public bool CanWearBow;
    public bool CanWearTwohandedSword;
    public bool CanWearTwohandedBow;
    /// <summary>
    /// Starts true, while the other flags start false.
    /// </summary>
    public bool IsObserveSecondHand = true;
    public WeaponUltimate Ultimate;
    public KeyStorages.ModifierSlotKeyStorage UltimateTrigger;
}
