using UnityEngine;

namespace Assets.Scripts.Custom
{
    /// <summary>The game's rule tile for tiles that stand as GameObjects; it matches neighbours as RuleTile does, and
    /// RuleTileGameObjectSibling widens "this" to its sibling tiles.</summary>
    [CreateAssetMenu(fileName = "Rule Tile GameObject", menuName = "2D/Tiles/Rule Tile GameObject")]
    public class RuleTileGameObject : RuleTile
    {
    }
}
