/*
 * Extends the game-object rule tile so that tiles in the siblings list can count as neighbours
 * when tiling rules are checked.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Tilemaps;

namespace Assets.Scripts.Custom
{
    [CreateAssetMenu(fileName = "Rule Tile GameObject Sibling", menuName = "2D/Tiles/Rule Tile GameObject Sibling")]
    public class RuleTileGameObjectSibling : RuleTileGameObject
    {
        [SerializeField]
        private List<TileBase> siblings;
        [SerializeField]
        private bool onlySiblings;

        public override bool RuleMatch(int neighbor, TileBase other)
        {
            // This matches a sibling, or, with onlySiblings off, anything the base check accepts;
            // NotThis needs a non-sibling that, with onlySiblings off, the base check also
            // accepts.
            return neighbor switch
            {
                TilingRule.Neighbor.This => onlySiblings ? siblings.Contains(other) : siblings.Contains(other) || base.RuleMatch(neighbor, other),
                TilingRule.Neighbor.NotThis => onlySiblings ? !siblings.Contains(other) : !siblings.Contains(other) && base.RuleMatch(neighbor, other),
                _ => base.RuleMatch(neighbor, other),
            };
        }
    }
}
