using UnityEngine;

namespace Communicate
{
    /// <summary>
    /// Anything that can be hit: actors, bosses' parts, traps, destructable props.
    /// </summary>
    public interface IDamagable
    {
        GameObject GameObject { get; }
        /// <summary>
        /// Targetable and damagable are separate flags, so one can be false while the other is
        /// true.
        /// </summary>
        bool IsTargetable { get; }
        bool IsDamagable { get; }
        DamageResponseData DealDamage(DamageData damageData);
    }
}
