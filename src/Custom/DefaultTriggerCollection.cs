/*
 * Builds, once in the constructor, the reactive streams that modifiers listen to, each derived
 * from player state events or input and filtered by the player's current state id. Hit-like events
 * are wrapped into ModifierTriggerData carrying target, owner and damage response, while aim,
 * shoot, idle and perfect-shoot emit a bool saying whether the state matched. The streams are
 * operator chains, so each subscriber gets its own subscription to the sources.
 */
using System;
using Communicate;
using Modifiers;
using UniRx;
using UniRx.Triggers;
using Unity.Mathematics;
using UnityEngine;

namespace Custom
{
    public class DefaultTriggerCollection : ITriggersHandler
    {
        public IObservable<ModifierTriggerData> OnAttack { get; }
        public IObservable<ModifierTriggerData> OnPerfectAttack { get; }
        public IObservable<ModifierTriggerData> OnChargedAttack { get; }
        public IObservable<ModifierTriggerData> OnParry { get; }
        public IObservable<ModifierTriggerData> OnBlock { get; }
        public IObservable<bool> OnAim { get; }
        public IObservable<bool> OnShoot { get; }
        public IObservable<bool> OnPerfectShoot { get; }
        public IObservable<Vector2> OnMove { get; }
        public IObservable<bool> OnIdle { get; }
        public IObservable<Unit> OnDash { get; }
        public IObservable<ModifierTriggerData> OnProjectileHit { get; }
        public IObservable<ModifierTriggerData> OnSpecialHit { get; }
        public IObservable<ModifierTriggerData> OnAltProjectileHit { get; }
        public IObservable<ModifierTriggerData> OnAnyProjectileHitPerfect { get; }
        public IObservable<ModifierTriggerData> OnAnyProjectileHitCharged { get; }

        public DefaultTriggerCollection(PlayerStateBehaviour playerStateBehaviour, PlayerInputManager playerInputManager, Projectiles.Projectile.Factory projectileFactory)
        {
            // The null-conditional chain lets a melee hit with no raw data or target still emit,
            // with a null target object.
            OnAttack = playerStateBehaviour.OnMeleeAttack
                .Select(damageResponseData => new ModifierTriggerData(damageResponseData?.RawData?.Target?.GameObject, playerStateBehaviour, damageResponseData));
            // Perfect and charged attacks reuse the attack stream and are checked when the hit
            // arrives, so they read the player's state at that moment.
            OnPerfectAttack = OnAttack.Where(_ => playerStateBehaviour.IsCanPerfectAttack());
            OnChargedAttack = OnAttack.Where(_ => playerStateBehaviour.IsAttackCharged());
            // Owner must be an IDamagable or null, otherwise the explicit cast throws; the result
            // is the attacker's GameObject.
            var stateBlockObservable = playerStateBehaviour.AfterDamage
                .Select(data => ((IDamagable)data.RawData.Owner)?.GameObject);
            // A block counts only while the state id is "Shield" and the attacker has an
            // ICommunicate in its parents; a null attacker is dropped here.
            OnBlock = stateBlockObservable
                .Where(_ => playerStateBehaviour.CurrentState?.Value?.Id == "Shield")
                .Where(c => c != null && c.GetComponentInParent<ICommunicate>() != null)
                .Select(x => new ModifierTriggerData(x.gameObject, playerStateBehaviour, null));
            // A parry is a block that also passes IsCanPerfectBlock, so every parry is emitted on
            // OnBlock too.
            OnParry = OnBlock.Where(_ => playerStateBehaviour.IsCanPerfectBlock());
            // These emit on every input event and carry false when the state does not match,
            // unlike OnMove, which filters instead.
            OnAim = playerInputManager.Aiming.Select(_ => playerStateBehaviour.CurrentState?.Value?.Id == "Aim");
            OnShoot = playerInputManager.AltAttack.Select(_ => playerStateBehaviour.CurrentState?.Value?.Id == "Shoot");
            OnPerfectShoot = OnShoot.Select(_ => playerStateBehaviour.IsCanPerfectShoot());
            OnMove = playerInputManager.Movement.Where(_ => playerStateBehaviour.CurrentState?.Value?.Id == "Walking");
            OnIdle = playerInputManager.Movement.Select(_ => playerStateBehaviour.CurrentState?.Value?.Id == "Idle");
            // Emits once per frame for as long as the state id is "Dash", not once per dash.
            OnDash = playerStateBehaviour.UpdateAsObservable().Where(_ => playerStateBehaviour.CurrentState?.Value?.Id == "Dash");
            // Each shot arrow's hits are merged into one stream, and TakeUntil ends that arrow's
            // inner subscription when the arrow is disposed.
            OnProjectileHit = playerStateBehaviour.OnShoot
                .SelectMany(arrow => arrow.OnHit.TakeUntil(arrow.OnDispose))
                .Select(damageResponseData => new ModifierTriggerData(damageResponseData.RawData.Target.GameObject, damageResponseData.RawData.Owner, damageResponseData));
            OnSpecialHit = playerStateBehaviour.OnSpecialHit
                .Select(damageResponseData => new ModifierTriggerData(damageResponseData.RawData.Target.GameObject, damageResponseData.RawData.Owner, damageResponseData));
            OnAltProjectileHit = playerStateBehaviour.OnAltShoot
                .SelectMany(arrow => arrow.OnHit.TakeUntil(arrow.OnDispose))
                .Select(damageResponseData => new ModifierTriggerData(damageResponseData.RawData.Target.GameObject, damageResponseData.RawData.Owner, damageResponseData));
            OnAnyProjectileHitPerfect = playerStateBehaviour.OnPerfectShoot
                .SelectMany(arrow => arrow.OnHit.TakeUntil(arrow.OnDispose))
                .Select(damageResponseData => new ModifierTriggerData(damageResponseData.RawData.Target.GameObject, damageResponseData.RawData.Owner, damageResponseData));
            OnAnyProjectileHitCharged = playerStateBehaviour.OnChargedShoot
                .SelectMany(arrow => arrow.OnHit.TakeUntil(arrow.OnDispose))
                .Select(damageResponseData => new ModifierTriggerData(damageResponseData.RawData.Target.GameObject, damageResponseData.RawData.Owner, damageResponseData));
        }
    }
}
