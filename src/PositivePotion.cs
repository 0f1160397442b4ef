using Zenject;

// A potion whose effect is known to be good (its prefab carries the positive buffs).
public class PositivePotion : Potion
{
    /// <summary>
    /// The new keyword hides Potion.Factory so that this subtype can be bound and created
    /// separately.
    /// </summary>
    public new class Factory : PlaceholderFactory<PositivePotion>
    {
    }
}
