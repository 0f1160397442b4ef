/*
 * Shows exactly one of its two node widgets, the bonus widget for bonus nodes and the ability
 * widget otherwise, and forwards the setup arguments to whichever is shown.
 */
using Managers;
using ScrObj.UpgradeTree;
using UI.Upgrades;
using UnityEngine;

namespace UI.Upgrades
{
    public class UpgradeTreeNodeTemplateWidget : MonoBehaviour
    {
        [SerializeField] private UpgradeTreeNodeBaseWidget bonusNode;
        [SerializeField] private UpgradeTreeNodeBaseWidget abilityNode;

        public void Setup(UpgradeTreeWindow window, UpgradeTreeManager manager, UpgradeTreeNode node, bool isUnlocked)
        {
            if (node is UpgradeTreeBonusNode)
            {
                bonusNode.gameObject.SetActive(true);
                abilityNode.gameObject.SetActive(false);
                bonusNode.Setup(window, manager, node, isUnlocked);
                return;
            }

            // Every node that is not a bonus node, null included, goes to the ability widget.
            bonusNode.gameObject.SetActive(false);
            abilityNode.gameObject.SetActive(true);
            abilityNode.Setup(window, manager, node, isUnlocked);
        }
    }
}
