/// <summary>The event of an island on the start map; an island names its event by its object's name.</summary>
public enum MapEventStorage
{
    /// <summary>
    /// Values count from 0 in declared order; inserting a member shifts every later one.
    /// </summary>
    None,
    ArtifactShop,
    ExtraHealth,
    ExtraSouls,
    MagicShop,
    Modifier,
    SellModifier,
    UpgradeModifier,
    BearBoss,
    LichBoss,
    OctopusBoss,
}
