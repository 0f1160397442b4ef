/*
 * Base for traps that satisfies the communication and damage interfaces with inert members.
 * Equality is by reference, the trap is never damagable or stunned, lookups and DealDamage return
 * null, and effect calls do nothing.
 */
using Communicate;
using Effects.Base;
using Managers;
using UnityEngine;

public class Trap : MonoBehaviour, ICommunicate, IDamagable
{
    public bool Equals(ICommunicate other)
    {
        return ReferenceEquals(this, other);
    }

    /// <summary>
    /// Get-only auto-properties that are never assigned here, so GameObject stays null and
    /// IsTargetable stays false.
    /// </summary>
    public GameObject GameObject { get; }

    public DamageResponseData DealDamage(DamageData damageData)
    {
        return null;
    }
    
    public bool IsTargetable { get; }

    public bool IsDamagable => false;
    public SpriteRenderer SpriteRenderer { get => null; }
    
    public IBehaviorManager GetBehaviorManager()
    {
        return null;
    }

    public StatsManager GetStats()
    {
        return null;
    }

    public bool IsStunned => false;
    public void AddEffect(Effect effect)
    {
    }

    public void RemoveEffect(string effectId)
    {
    }
}
