/// <summary>
/// The rarity of modifiers, artifacts and effects (their colours and power multiplier are in RarityEx).
/// </summary>
public enum Rarity
{
    /// <summary>
    /// First member, so it is the default value of an unset Rarity.
    /// </summary>
    None,
    Common,
    Uncommon,
    Rare,
    Epic,
    Action
}
