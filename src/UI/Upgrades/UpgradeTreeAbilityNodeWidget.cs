/*
 * Shows one ability node of the upgrade tree. After the shared base setup, it puts the node's perk
 * sprite on the icon and tints the icon, frame and connecting line white when unlocked or grey
 * when locked, then clears the level label.
 */
using TMPro;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace UI.Upgrades
{
    public class UpgradeTreeAbilityNodeWidget : UpgradeTreeNodeBaseWidget
    {
        [SerializeField] private Button upgradeButton;
        [SerializeField] private Image icon;
        [SerializeField] private Image image;
        [SerializeField] private Image lineImage;
        [SerializeField] private TextMeshProUGUI levelLabel;

        private void Start()
        {
            upgradeButton.OnClickAsObservable().Subscribe(_ =>
            {
            }).AddTo(this);
        }

        public override void Setup(UpgradeTreeWindow window, Managers.UpgradeTreeManager manager, UpgradeTreeNode node, bool isUnlocked)
        {
            base.Setup(window, manager, node, isUnlocked);

            // A node that is not an ability node leaves the widget after base setup, with its
            // images and label untouched.
            var abilityNode = node as ScrObj.UpgradeTree.UpgradeTreeAbilityNode;
            if (abilityNode == null)
            {
                return;
            }

            icon.sprite = abilityNode.perkSprite;

            var color = isUnlocked ? Color.white : Color.grey;
            icon.color = color;
            image.color = color;
            lineImage.color = color;

            levelLabel.text = string.Empty;
        }
    }
}
