/// <summary>
/// Declares readonly artifact data: id, level, item id, creation time and rarity.
/// </summary>
public class ArtifactOld
{
    public readonly string Id;
    public readonly int Level;
    public readonly string ItemId;
    public readonly long CreationTime;
    public readonly Rarity Rarity;

    public ArtifactOld(int level, string itemId, long creationTime, Rarity rarity)
    {
    }
}
