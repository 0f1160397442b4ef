/*
 * Mutable record of one hit: amount, crit chance and multiplier, colour, position and direction,
 * target, owner, reaction type, whether it interrupts or can be blocked, and its source both as an
 * untyped object and as a stats category. Most parameters are optional, and the attack direction
 * defaults to the zero vector.
 */
using Communicate;
using UnityEngine;

public class DamageData
{
    public float Value;
    public float RawValue;
    public float CritChance;
    public float CritMultiplier;
    public Vector2 AttackPosition;
    public Vector2 AttackDirection;
    public bool IsInterrupt;
    public Color Color;
    public IDamagable Target;
    public ICommunicate Owner;
    public StateReactionType StateReactionType;
    public bool IsBlockable;
    public object DamageSource;
    public Models.DamageSource StatDamageSource;

    public DamageData(float value, float critChance, float critMultiplier, Color color, Vector2 attackPosition, bool isInterrupt = true, IDamagable target = null, 
        ICommunicate owner = null, StateReactionType stateReactionType = StateReactionType.Default, Vector2 attackDirection = default, bool isBlockable = true,
        object damageSource = null, Models.DamageSource source = Models.DamageSource.None)
    {
        // Value and RawValue start equal; both are public fields, so Value can be changed later
        // while RawValue keeps the amount that was passed in.
        Value = value;
        RawValue = value;
        Color = color;
        CritChance = critChance;
        CritMultiplier = critMultiplier;
        AttackPosition = attackPosition;
        IsInterrupt = isInterrupt;
        Target = target;
        Owner = owner;
        StateReactionType = stateReactionType;
        AttackDirection = attackDirection;
        IsBlockable = isBlockable;
        DamageSource = damageSource;
        StatDamageSource = source;
    }
}
