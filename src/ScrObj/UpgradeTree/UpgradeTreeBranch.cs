/*
 * One upgrade tree branch: its category, a display name, and nodes serialized by reference so
 * different node subclasses fit one list. The list index serves as the upgrade level.
 */
using System;
using System.Collections.Generic;
using Sirenix.OdinInspector;
using UnityEngine;

namespace ScrObj.UpgradeTree
{
    [CreateAssetMenu(menuName = "Upgrade Tree/Branch")]
    public class UpgradeTreeBranch : ScriptableObject
    {
        public enum Type
        {
            Strength,
            Agility,
            Vitality
        }
        
        public Type type;
        public string name;
        
        [SerializeReference]
        public List<UpgradeTreeNode> nodes = new List<UpgradeTreeNode>();
    }
}
