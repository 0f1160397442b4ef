/*
 * Exposes the player's actions as observables for listeners to subscribe to. Melee actions and
 * hits carry ModifierTriggerData, aiming, shooting and idling carry a bool, and movement carries a
 * Vector2.
 */
using System;
using Modifiers;
using UniRx;
using UnityEngine;

namespace Custom
{
    /// <summary>The player's actions as streams: what a modifier slot or a perk reacts to.</summary>
    public interface ITriggersHandler
    {
        IObservable<ModifierTriggerData> OnAttack { get; }
        IObservable<ModifierTriggerData> OnPerfectAttack { get; }
        IObservable<ModifierTriggerData> OnChargedAttack { get; }
        IObservable<ModifierTriggerData> OnParry { get; }
        IObservable<ModifierTriggerData> OnBlock { get; }
        IObservable<bool> OnAim { get; }
        IObservable<bool> OnShoot { get; }
        IObservable<bool> OnPerfectShoot { get; }
        /// <summary>
        /// OnMove passes a raw Vector2 rather than trigger data. OnDash passes only a Unit, so a
        /// listener learns that a dash happened and nothing more.
        /// </summary>
        IObservable<Vector2> OnMove { get; }
        IObservable<bool> OnIdle { get; }
        IObservable<Unit> OnDash { get; }
        IObservable<ModifierTriggerData> OnProjectileHit { get; }
        IObservable<ModifierTriggerData> OnSpecialHit { get; }
        IObservable<ModifierTriggerData> OnAltProjectileHit { get; }
        /// <summary>
        /// These two streams also carry ModifierTriggerData, like the other hit streams above.
        /// </summary>
        IObservable<ModifierTriggerData> OnAnyProjectileHitPerfect { get; }
        IObservable<ModifierTriggerData> OnAnyProjectileHitCharged { get; }
    }
}
