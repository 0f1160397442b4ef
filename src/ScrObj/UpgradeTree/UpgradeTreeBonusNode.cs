/*
 * Tree node whose reward is the stat bonus in an UpgradeTreeBonus asset.
 */
namespace ScrObj.UpgradeTree
{
    public class UpgradeTreeBonusNode : UpgradeTreeNode
    {
        public UpgradeTreeBonus bonus;
    }
}
