/*
 * Shows the Outline while this object is selected or hovered and hides it on deselect or pointer
 * exit. Showing requires this component to be enabled, but hiding does not, so a disabled
 * component can still turn the outline off.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UI.Custom
{
    [RequireComponent(typeof(Outline))]
    public class UISelectionOutline : MonoBehaviour, ISelectHandler, IDeselectHandler, IPointerEnterHandler, IPointerExitHandler
    {
        [SerializeField, HideInInspector] private Outline outline;
        /// <summary>
        /// When set, hovering never shows the outline; the exit flag likewise keeps a selected
        /// outline visible after the pointer leaves.
        /// </summary>
        [SerializeField] private bool ignorePointerEnter;
        [SerializeField] private bool ignorePointerExit;

        public Outline Outline => outline;

        private void OnValidate()
        {
            outline = GetComponent<Outline>();
        }

        public void OnSelect(BaseEventData eventData)
        {
            if (enabled)
            {
                outline.enabled = true;
            }
        }

        public void OnDeselect(BaseEventData eventData)
        {
            outline.enabled = false;
        }

        public void OnPointerEnter(PointerEventData eventData)
        {
            if (enabled && !ignorePointerEnter)
            {
                outline.enabled = true;
            }
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            if (!ignorePointerExit)
            {
                outline.enabled = false;
            }
        }
    }
}
