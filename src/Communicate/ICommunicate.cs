using System;
using Effects.Base;
using Managers;
using UnityEngine;

namespace Communicate
{
    /// <summary>
    /// A damagable that also takes part in the fight: has stats, effects and a behaviour that reacts to hits.
    /// </summary>
    public interface ICommunicate : IDamagable, IEquatable<ICommunicate>
    {
        SpriteRenderer SpriteRenderer { get; }
        bool IsStunned { get; }
        /// <summary>
        /// Stun and damage reactions are requested through this manager.
        /// </summary>
        IBehaviorManager GetBehaviorManager();
        StatsManager GetStats();
        void AddEffect(Effect effect);
    }
}
