using System;
using Models;

/// <summary>The player's shooting settings (in <see cref="ScrObj.PlayerStats"/>), the base values of <see cref="ShootStats"/>.</summary>
[Serializable]
public class ShootData
{
    public float shootMoveSpeedModificator = 0.5f;
    public float shootStaminaCost = 10f;
    public float minChargeDamageMultiplier = 1f;
    public float maxChargeDamageMultiplier = 2f;
    public float perfectTimingDuration = 0.2f;
    public float perfectMultiplier = 1.5f;
    /// <summary>
    /// Scales how fast the bow charges: each frame the charge grows by the frame time times this
    /// value, so 2 charges twice as fast.
    /// </summary>
    public float ShootDurationMultiplier = 1f;
    public float MinShootDurationMultiplier = 0.1f;
    /// <summary>What a shot's hit counts as (the statistics and the achievements that count kills by source).</summary>
    public DamageSource ShootDamageSource = DamageSource.FirstSkill;
}
