using System;

/// <summary>The player's melee attack settings (in <see cref="ScrObj.PlayerStats"/>), the base values of <see cref="AttackStats"/>.</summary>
[Serializable]
public class AttackData
{
    /// <summary>
    /// With these defaults, damage scales from 1x with no charge to 2x at full charge.
    /// </summary>
    public float minChargeDamageMultiplier = 1f;
    public float maxChargeDamageMultiplier = 2f;
    public float perfectTimingDuration = 0.2f;
    public float perfectMultiplier = 1.5f;
    public float attackDuration = 1f;
    public float minAttackDuration = 0.1f;
}
