/*
 * Immutable serializable artifact record holding level, item, buffs, creation time and rarity,
 * plus a composite string key built from them.
 */
using System;
using System.Linq;

[Serializable]
public class ArtifactOldData
{
    [Serializable]
    public class BuffData
    {
        public readonly string Id;
        public readonly int RarityLevelValue;
        
        public BuffData(string id, int rarityLevelValue)
        {
            Id = id;
            RarityLevelValue = rarityLevelValue;
        }
    }
    
    public readonly int Level;
    public readonly string ItemId;
    public readonly BuffData[] BuffDatas;
    public readonly long CreationTime;
    public readonly Rarity Rarity;
    /// <summary>
    /// The key joins its parts with '+': item Ring, level 2 and buffs (a,1) and (b,3) give
    /// Ring+Lv2+Rar, then the rarity's text, then +a_1+b_3. Aggregate has no seed, so an empty buff
    /// array throws instead of yielding a key.
    /// </summary>
    public string Id => ItemId +
                        $"+Lv{Level}" +
                        $"+Rar{Rarity}" +
                        "+" +
                        BuffDatas.Select(x => $"{x.Id}_{x.RarityLevelValue}")
                            .Aggregate((x, y) => x + "+" + y);

    
    public ArtifactOldData(int level, string itemId, BuffData[] buffDatas, long creationTime, Rarity rarity)
    {
        Level = level;
        ItemId = itemId;
        BuffDatas = buffDatas;
        CreationTime = creationTime;
        Rarity = rarity;
    }
}
