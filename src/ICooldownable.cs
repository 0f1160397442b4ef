using UniRx;

/// <summary>A player class whose hand skill has charges that recharge.</summary>
public interface ICooldownable
{
}

/// <summary>The secondary hand's charges, as the secondary hand's UI shows them.</summary>
public interface ISecondaryCooldownable : ICooldownable
{
    /// <summary>
    /// Charges and cooldown shown on the secondary hand's UI. SecondaryShowGlow fires to flash it.
    /// </summary>
    ReactiveProperty<float> SecondaryWeaponCharges { get; }
    ReactiveProperty<float> SecondaryWeaponCooldown { get; }
    Subject<Unit> SecondaryShowGlow { get; }
}

/// <summary>The primary hand's charges, as the primary hand's UI shows them.</summary>
public interface IPrimaryCooldownable : ICooldownable
{
    /// <summary>
    /// Same values for the primary hand.
    /// </summary>
    ReactiveProperty<float> PrimaryWeaponCharges { get; }
    ReactiveProperty<float> PrimaryWeaponCooldown { get; }
    Subject<Unit> PrimaryShowGlow { get; }
}
