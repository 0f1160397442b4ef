using Models;

namespace Custom.Validators
{
    /// <summary>
    /// Валидатор характеристик игрока: к общим добавляет выносливость и её восстановление (StatsManagerPlayer).
    /// </summary>
    public interface IPlayerStatsValidator : IStatsValidator
    {
        bool IsChangingMaxStaminaAllowed(ModifiableValueData data);
        bool IsChangingStaminaAllowed(float value);
        bool IsChangingStaminaRechargeSpeedAllowed(ModifiableValueData data);
        bool IsChangingStaminaRechargeCountAllowed(ModifiableValueData data);
        bool IsRechargeStaminaAllowed(float value);
    }
}
