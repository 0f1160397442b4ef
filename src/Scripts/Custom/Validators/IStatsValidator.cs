using Models;

namespace Custom.Validators
{
    /// <summary>
    /// Решает, можно ли менять характеристики StatsManager (здоровье, скорость, урон...) и их модификаторы.
    /// </summary>
    public interface IStatsValidator
    {
        bool IsChangingHealthAllowed(float data);
        bool IsChangingMaxHealthAllowed(ModifiableValueData data);
        bool IsChangingSpeedAllowed(ModifiableValueData data);
        bool IsChangingDamageAllowed(ModifiableValueData data);
        bool IsChangingDodgePercentAllowed(ModifiableValueData data);
        bool IsChangingDefenceAllowed(ModifiableValueData data);
        bool IsModifiersChangingAllowed(ModifiableValueData data);
    }
}
