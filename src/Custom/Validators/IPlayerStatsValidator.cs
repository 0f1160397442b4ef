using Models;

namespace Custom.Validators
{
    /// <summary>
    /// The validator of the player's stats: adds stamina and its recharge (StatsManagerPlayer) to the common ones.
    /// </summary>
    public interface IPlayerStatsValidator : IStatsValidator
    {
        /// <summary>
        /// The stamina amount and recharge checks take a plain float. The rest take the modifier
        /// data being applied.
        /// </summary>
        bool IsChangingMaxStaminaAllowed(ModifiableValueData data);
        bool IsChangingStaminaAllowed(float value);
        bool IsChangingStaminaRechargeSpeedAllowed(ModifiableValueData data);
        bool IsChangingStaminaRechargeCountAllowed(ModifiableValueData data);
        bool IsRechargeStaminaAllowed(float value);
    }
}
