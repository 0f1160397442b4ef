/*
 * On selection, rewrites the navigation of the referenced Selectable so that each direction points
 * at the last child of its configured container Transform. Doing this at select time picks up
 * children added after startup. A direction whose container is unset or empty keeps its previous
 * target.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UI.Custom
{
    public class OnSelection : MonoBehaviour ,ISelectHandler
    {
        /// <summary>
        /// The Selectable whose navigation is rewritten; it is not looked up from this object.
        /// </summary>
        [SerializeField]
        private Selectable selectable;

        [SerializeField]
        private Transform upSelectable;
        
        [SerializeField]
        private Transform downSelectable;
        
        [SerializeField]
        private Transform leftSelectable;
        
        [SerializeField]
        private Transform rightSelectable;

        public void OnSelect(BaseEventData eventData)
        {
            Debug.Log("Selected!");
            if (upSelectable != null && upSelectable.childCount > 0)
            {
                // Picks the last child: with 4 children the index is 3. A child without a
                // Selectable gives null, which clears that direction.
                var child = upSelectable.GetChild(upSelectable.childCount - 1).GetComponent<Selectable>();
                Debug.Log("Child: " + child);
                // Navigation is a struct, so it is copied, edited and assigned back. The selectOn
                // fields only take effect in Explicit navigation mode.
                var navigation = selectable.navigation;
                navigation.selectOnUp = child;
                selectable.navigation = navigation;
            }
            
            if (downSelectable != null && downSelectable.childCount > 0)
            {
                var child = downSelectable.GetChild(downSelectable.childCount - 1).GetComponent<Selectable>();
                var navigation = selectable.navigation;
                navigation.selectOnDown = child;
                selectable.navigation = navigation;
            }
            
            if (leftSelectable != null && leftSelectable.childCount > 0)
            {
                var child = leftSelectable.GetChild(leftSelectable.childCount - 1).GetComponent<Selectable>();
                var navigation = selectable.navigation;
                navigation.selectOnLeft = child;
                selectable.navigation = navigation;
            }
            
            if (rightSelectable != null && rightSelectable.childCount > 0)
            {
                var child = rightSelectable.GetChild(rightSelectable.childCount - 1).GetComponent<Selectable>();
                var navigation = selectable.navigation;
                navigation.selectOnRight = child;
                selectable.navigation = navigation;
            }
        }
    }
}
