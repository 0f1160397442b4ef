/*
 * Wraps the attack tuning numbers from an AttackData record in ModifiableValue instances, so each
 * one can be modified separately at runtime. The constructor builds them once, and the readonly
 * references never change afterwards.
 */
using Custom.Values;
using Models;
using UnityEngine;

public class AttackStats
{
    public readonly ModifiableValue MinChargeDamageMultiplier;
    public readonly ModifiableValue MaxChargeDamageMultiplier;
    public readonly ModifiableValue PerfectTimingDuration;
    public readonly ModifiableValue PerfectMultiplier;
    public readonly ModifiableValue AttackDuration;


    public AttackStats(AttackData data)
    {
        MinChargeDamageMultiplier = new ModifiableValue(data.minChargeDamageMultiplier);
        MaxChargeDamageMultiplier = new ModifiableValue(data.maxChargeDamageMultiplier);
        PerfectTimingDuration = new ModifiableValue(data.perfectTimingDuration);
        PerfectMultiplier = new ModifiableValue(data.perfectMultiplier);
        // Only attack duration is clamped. Its lower bound is data.minAttackDuration and its upper
        // bound is float.MaxValue, so modifiers cannot shorten an attack below that minimum.
        AttackDuration = new ModifiableValue(data.attackDuration, minMaxValues: new Vector2(data.minAttackDuration, float.MaxValue));
    }
}
