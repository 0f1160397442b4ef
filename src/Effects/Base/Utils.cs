using System.Collections.Generic;
using System.Linq;
using Communicate;
using Models;
using UniRx;
using UnityEngine;
using Type = System.Type;

namespace Effects.Base
{
    /// <summary>
    /// The helpers of one effect (its Utils): its target's neighbours, clones, chances and timers.
    /// </summary>
    public class Utils
    {
        private readonly Effect effect;

        public Utils(Effect effect) => this.effect = effect;

        /// <summary>
        /// Percent is on a 0–100 scale; 0 or less never passes.
        /// </summary>
        public bool RandomChance(float percent) => Random.Range(0f, 100f) < percent;

        /// <summary>The living actors of the effect's target's side within radius of it.</summary>
        public List<ICommunicate> Overlap(float radius, bool includeSelf = true)
        {
            var target = effect.ApplyedObject;
            if (target == null || target.GameObject == null)
                return new List<ICommunicate>();
            // Players search only the Player layer and everyone else only Enemy and GhostEnemy, so
            // the result stays on the target's own side.
            var mask = target is PlayerStateBehaviour ? LayerMask.GetMask("Player") : LayerMask.GetMask("Enemy", "GhostEnemy");
            // An actor with several colliders is found once through its parent ICommunicate and
            // Distinct. Actors with no stats are kept, and dead ones are dropped.
            return Physics2D.OverlapCircleAll(target.GameObject.transform.position, radius, mask)
                .Select(x => x.GetComponentInParent<ICommunicate>())
                .Where(x => x != null && (includeSelf || !x.Equals(target)))
                .Where(x => x.GetStats() == null || x.GetStats().Health.Value > 0)
                .Distinct()
                .ToList();
        }

        public ExtendableEffect CloneExtendable() => CloneExtendable((ExtendableEffect)effect);

        /// <summary>A new effect of the same type, level and values; with the extensions but the excluded type if asked.</summary>
        public T CloneExtendable<T>(T source, bool withExtensions = false, Type excludedExtension = null) where T : ExtendableEffect
        {
            // Without withExtensions the clone starts with no extensions, so its OnEnter applies
            // none.
            var clone = (T)effect.eur.Create(source.BaseData, source.Owner, source.BaseData.Level);
            if (withExtensions)
                clone.AllExtensions.AddRange(source.AllExtensions.Where(x => x.GetType() != excludedExtension));
            return clone;
        }

        /// <summary>Puts a new effect of the type and level on the effect's target (or on the owner).</summary>
        public void AddEffect(Type type, ICommunicate owner, bool toOwner, int level)
        {
            // With a null target the created effect is silently not added.
            var target = toOwner ? owner : effect.ApplyedObject;
            var newEffect = effect.eur.Create(type, level, owner);
            if (newEffect != null)
                target?.AddEffect(newEffect);
        }

        /// <summary>The damage of the effect's owner, hitting from the given actor's place.</summary>
        public DamageData GetDamage(float value, Color color, ICommunicate from, DamageSource source) =>
            new DamageData(value, 0, 0, color, from.GameObject.transform.position, true, null, effect.Owner,
                StateReactionType.Default, default, true, effect, source);

        /// <summary>Calls the action every interval (read anew each time) while the effect runs.</summary>
        public void AddInterval(System.Func<float> interval, System.Action<long> action)
        {
            // Elapsed time resets to 0 rather than subtracting the interval, so leftover frame
            // time is dropped and the action fires at most once a frame. The subscription dies
            // with effect.Disposable.
            float elapsed = 0;
            Observable.EveryUpdate()
                .Where(_ =>
                {
                    elapsed += Time.deltaTime;
                    if (elapsed < interval()) return false;
                    elapsed = 0;
                    return true;
                })
                .Subscribe(action)
                .AddTo(effect.Disposable);
        }
    }
}
