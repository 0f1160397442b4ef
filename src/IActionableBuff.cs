using Custom.Values;
using UniRx;

/// <summary>The buff of an active item: used by the player, then recharges.</summary>
public interface IActionableBuff
{
    /// <summary>
    /// Charge that must refill before the buff can be used again.
    /// </summary>
    RechargableValue Cooldown { get; }
    bool IsAutoRechargable { get; }
    Subject<Unit> OnApplyed { get; }
}
