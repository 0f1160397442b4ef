using Models;

namespace Custom.Validators
{
    /// <summary>
    /// Decides whether StatsManager's stats (health, speed, damage...) and their modifiers may change.
    /// </summary>
    public interface IStatsValidator
    {
        /// <summary>
        /// Health is checked by a plain float. Every other stat and the modifier list are checked
        /// by the ModifiableValueData being changed.
        /// </summary>
        bool IsChangingHealthAllowed(float data);
        bool IsChangingMaxHealthAllowed(ModifiableValueData data);
        bool IsChangingSpeedAllowed(ModifiableValueData data);
        bool IsChangingDamageAllowed(ModifiableValueData data);
        bool IsChangingDodgePercentAllowed(ModifiableValueData data);
        bool IsChangingDefenceAllowed(ModifiableValueData data);
        bool IsModifiersChangingAllowed(ModifiableValueData data);
    }
}
