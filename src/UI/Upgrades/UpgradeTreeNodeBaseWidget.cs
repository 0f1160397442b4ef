/*
 * Shared behaviour of upgrade-tree node widgets: Setup stores the window, manager and node for
 * subclasses, which call it before their own visual setup, and the event-system callbacks drive an
 * outline and the description widget.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UI.Upgrades
{
    public abstract class UpgradeTreeNodeBaseWidget : MonoBehaviour, ISelectHandler, IDeselectHandler,
        IPointerEnterHandler, IPointerExitHandler
    {
        [SerializeField] private Outline outline;
        [SerializeField] private UpgradeTreeDescriptionWidget descriptionWidget;
        
        protected UpgradeTreeWindow window;
        protected Managers.UpgradeTreeManager manager;
        protected UpgradeTreeNode node;

        /// <summary>
        /// Subclasses override this and call it first, so the protected fields are set before they
        /// read the node.
        /// </summary>
        public virtual void Setup(UpgradeTreeWindow window, Managers.UpgradeTreeManager manager, UpgradeTreeNode node, bool isUnlocked)
        {
            this.window = window;
            this.manager = manager;
            this.node = node;
        }

        /// <summary>
        /// Selection, hover and pointer exit all reset the description widget; only deselection
        /// leaves it as it is.
        /// </summary>
        public  void OnSelect(BaseEventData eventData)
        {
            outline.enabled = true;
            descriptionWidget.Reset();
        }

        public void OnDeselect(BaseEventData eventData)
        {
            outline.enabled = false;
        }

        public void OnPointerEnter(PointerEventData eventData)
        {
            outline.enabled = true;
            descriptionWidget.Reset();
        }

        public  void OnPointerExit(PointerEventData eventData)
        {
            outline.enabled = false;
            descriptionWidget.Reset();
        }
    }
}
