/*
 * Save format for an upgrade tree: a list of branch levels keyed by UpgradeTreeBranch.Type and a
 * list of ability levels keyed by System.Type, wrapped together in UpgradeTreeData. All fields are
 * readonly, and the lists are stored by reference.
 */
using System;
using System.Collections.Generic;
using Managers;
using ScrObj.UpgradeTree;
using UnityEngine;

namespace Models.Memento
{
    [System.Serializable]
    public class UpgradeTreeAbilityData
    {
        /// <summary>
        /// The ability key is a runtime System.Type, not a name.
        /// </summary>
        public readonly Type Key;
        public readonly int Level;

        public UpgradeTreeAbilityData(Type key, int level)
        {
            Key = key;
            Level = level;
        }
    }
    
    [System.Serializable]
    public class UpgradeTreeBranchData
    {
        /// <summary>
        /// Qualified as UpgradeTreeBranch.Type so it does not clash with System.Type from the using
        /// directive; the field itself shares that name.
        /// </summary>
        public readonly UpgradeTreeBranch.Type Type;
        public readonly int Level;

        public UpgradeTreeBranchData(UpgradeTreeBranch.Type type, int level)
        {
            Type = type;
            Level = level;
        }
    }
    
    [System.Serializable]
    public class UpgradeTreeData
    {
        public readonly List<UpgradeTreeBranchData> Branches;
        public readonly List<UpgradeTreeAbilityData> Abilities;

        public UpgradeTreeData(List<UpgradeTreeBranchData> branches, List<UpgradeTreeAbilityData> abilities)
        {
            Branches = branches;
            Abilities = abilities;
        }
    }
}
