/*
 * Holds the upgrade tree branches and finds a node by branch category and zero-based level.
 */
using System.Collections.Generic;
using UnityEngine;

namespace ScrObj
{
    [CreateAssetMenu(menuName = "Upgrade Tree/Settings")]
    public class UpgradeTreeSettings : ScriptableObject
    {
        public List<UpgradeTree.UpgradeTreeBranch> branches;

        /// <summary>
        /// Throws when no branch has the type, since GetBranch then returns null, or when the level
        /// lies outside the node list.
        /// </summary>
        public UpgradeTreeNode GetUpgrade(UpgradeTree.UpgradeTreeBranch.Type type, int level)
        {
            return GetBranch(type).nodes[level];
        }
        
        /// <summary>
        /// Find returns the first branch with the type, so later duplicates are ignored.
        /// </summary>
        public UpgradeTree.UpgradeTreeBranch GetBranch(UpgradeTree.UpgradeTreeBranch.Type type)
        {
            return branches.Find(x => x.type == type);
        }
    }
}
