/*
 * Base asset for equipment that deals damage. It holds the serialized base damage, charge-time
 * window, per-level damage modifier, attack speed tier and perfect-timing flag behind read-only
 * properties.
 */
using UnityEngine;

public abstract class DamagingEquipment : PlayerEquipment
{
    [SerializeField] protected float damage;
    [SerializeField] protected float minChargeSeconds;
    /// <summary>
    /// Unless an asset overrides them, maximum charge defaults to one second and the damage
    /// modifier to 0.2 per level.
    /// </summary>
    [SerializeField] protected float maxChargeSeconds = 1f;
    [SerializeField] protected float damageModPerLevel = 0.2f;
    [SerializeField] protected AttackSpeed attackSpeed;
    [SerializeField] protected bool hasPerfect;


    /// <summary>
    /// AttackSpeedExt turns these tiers into colours and localized labels.
    /// </summary>
    public enum AttackSpeed { Fast, Common, Slow }

    public float Damage => damage;
    public float MinChargeSeconds => minChargeSeconds;
    public float MaxChargeSeconds => maxChargeSeconds;
    public float DamageModPerLevel => damageModPerLevel;
    public bool HasPerfect => hasPerfect;
    public AttackSpeed AttackSpeedSetting => attackSpeed;
}
