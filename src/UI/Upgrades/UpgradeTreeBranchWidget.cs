/*
 * Holds one branch of the upgrade tree view, with its name label, root button and list of node
 * template widgets, and exposes the root button and the branch's type to other code.
 */
using System.Collections.Generic;
using ScrObj.UpgradeTree;
using TMPro;
using UnityEngine;

namespace UI.Upgrades
{
    public class UpgradeTreeBranchWidget : MonoBehaviour
    {
        [SerializeField] private TextMeshProUGUI nameLabel;
        [SerializeField] private UpgradeTreeBranchRootButton upgradeBranchRootButton;
        [SerializeField] private List<UpgradeTreeNodeTemplateWidget> nodes;
        
        private Managers.UpgradeTreeManager manager;
        private UpgradeTreeWindow window;
        private UpgradeTreeBranch branch;

        public UpgradeTreeBranchRootButton UpgradeButton => upgradeBranchRootButton;
        /// <summary>
        /// Reads the type from the branch stored in this widget.
        /// </summary>
        public UpgradeTreeBranch.Type BranchType => branch.type;

        public void Setup(Managers.UpgradeTreeManager manager, UpgradeTreeWindow window, UpgradeTreeBranch branch)
        {
        }
    }
}
