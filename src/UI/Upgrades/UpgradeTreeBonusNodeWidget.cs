/*
 * Shows a bonus node of the upgrade tree: after the shared base setup stores the window, manager
 * and node, it tints the frame and connecting line white when the node is unlocked and grey when
 * it is locked.
 */
using UnityEngine;
using UnityEngine.UI;

namespace UI.Upgrades
{
    public class UpgradeTreeBonusNodeWidget : UpgradeTreeNodeBaseWidget
    {
        [SerializeField] private Image image;
        [SerializeField] private Image lineImage;

        public override void Setup(UpgradeTreeWindow window, Managers.UpgradeTreeManager manager, UpgradeTreeNode node, bool isUnlocked)
        {
            base.Setup(window, manager, node, isUnlocked);
            var color = isUnlocked ? Color.white : Color.grey;
            image.color = color;
            lineImage.color = color;
        }
    }
}
