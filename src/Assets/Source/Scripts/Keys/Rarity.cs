/// <summary>
/// Редкость модификаторов, артефактов и эффектов (цвета и множитель силы — в RarityEx).
/// </summary>
public enum Rarity
{
    None,
    Common,
    Uncommon,
    Rare,
    Epic,
    Action
}
