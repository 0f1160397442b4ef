/*
 * Tree node for a perk: a type reference limited to Perk<,> subclasses, plus its sprite and
 * upgrade price.
 */
using Architecture;
using Perks;
using Sirenix.OdinInspector;
using TypeReferences;
using UniRx;
using UnityEngine;

namespace ScrObj.UpgradeTree
{
    public class UpgradeTreeAbilityNode : UpgradeTreeNode
    {
        [Inherits(typeof(Perk<,>))]
        public TypeReference perkKey;

        public Sprite perkSprite;
        
        public int upgradePrice;
    }
}
