// Stand-in for Unity's tile API (plain): tiles are assets that hold their values; a RuleTile answers its neighbour rules.
namespace UnityEngine.Tilemaps
{
    public abstract partial class TileBase : ScriptableObject { }
}

namespace UnityEngine
{
    /// <summary>Stand-in for the 2D Tilemap Extras' RuleTile: only its neighbour match, which the game's tiles extend.</summary>
    public partial class RuleTile : Tilemaps.TileBase
    {
        public class TilingRule
        {
            public class Neighbor { public const int This = 1, NotThis = 2; }
        }

        /// <summary>"This" matches this very tile, "NotThis" any other tile or none; other rules match anything.</summary>
        public virtual bool RuleMatch(int neighbor, Tilemaps.TileBase other) => neighbor switch
        {
            TilingRule.Neighbor.This => other == this,
            TilingRule.Neighbor.NotThis => other != this,
            _ => true,
        };
    }
}
