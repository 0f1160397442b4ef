using Custom.Values;
using UniRx;

/// <summary>A weapon view whose attack charges while held (the attack charge slider shows it).</summary>
public interface IChargeable
{
    RechargableValue AttackCharge { get; }
    /// <summary>
    /// Whether the charged attack can currently be released as a perfect one.
    /// </summary>
    ReactiveProperty<bool> IsPerfectAvailable { get; }
}
