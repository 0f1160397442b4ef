/*
 * Root button of an upgrade-tree branch: Setup stores the manager, window and branch it belongs
 * to, and the event-system callbacks show the outline while the button is selected or hovered.
 */
using Managers;
using ScrObj.UpgradeTree;
using UniRx;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UI.Upgrades
{
    public class UpgradeTreeBranchRootButton : MonoBehaviour, ISelectHandler, IDeselectHandler,
        IPointerEnterHandler, IPointerExitHandler
    {
        [SerializeField] private Button button;
        [SerializeField] private Image image;
        [SerializeField] private Outline outline;
        [SerializeField] private UpgradeTreeDescriptionWidget descriptionWidget;
        
        private UpgradeTreeManager manager;
        private UpgradeTreeWindow window;
        private UpgradeTreeBranch branch;

        private void Start()
        {
            
        }

        public void Setup(UpgradeTreeManager manager, UpgradeTreeWindow window, UpgradeTreeBranch branch)
        {
            this.manager = manager;
            this.window = window;
            this.branch = branch;
        }

        /// <summary>
        /// Keyboard or gamepad selection and mouse hover drive the same outline, so whichever of
        /// these events came last decides whether it shows.
        /// </summary>
        public void OnSelect(BaseEventData eventData)
        {
            outline.enabled = true;
        }

        public void OnDeselect(BaseEventData eventData)
        {
            outline.enabled = false;
        }

        public void OnPointerEnter(PointerEventData eventData)
        {
            outline.enabled = true;
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            outline.enabled = false;
            // Leaving with the pointer also resets the shared description widget, which
            // deselection does not.
            descriptionWidget.Reset();
        }
    }
}
