/*
 * Lets each navigation direction be redirected. When that direction's Selectable field is set,
 * navigation goes to the first or last child of the direction's parent Transform if that parent
 * has children, and otherwise to the Selectable itself. When the field is null, the base
 * Selectable navigation is used and the parent is ignored. All four Find overrides follow this
 * pattern and share getLastChild.
 */
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;

namespace UI.Custom
{
    public class CustomSelectable : Selectable
    {
        /// <summary>
        /// Chooses the last child instead of the first for all four directions at once.
        /// </summary>
        public bool getLastChild;
        public Selectable UpSelectable;
        public Transform UpParent;
        public Selectable DownSelectable;
        public Transform DownParent;
        public Selectable LeftSelectable;
        public Transform LeftParent;
        public Selectable RightSelectable;
        public Transform RightParent;

        public override Selectable FindSelectableOnUp()
        {
            if (this.UpSelectable != null)
            {
                // The parent's child takes priority over UpSelectable, yet UpSelectable must be
                // non-null for the parent to be consulted at all.
                if (UpParent != null && UpParent.childCount > 0)
                {
                    return GetChild(UpParent, getLastChild);
                }

                return this.UpSelectable;
            }

            return base.FindSelectableOnUp();
        }
        
        public override Selectable FindSelectableOnDown()
        {
            if (this.DownSelectable != null)
            {
                if (DownParent != null && DownParent.childCount > 0)
                {
                    return GetChild(DownParent, getLastChild);
                }

                return this.DownSelectable;
            }

            return base.FindSelectableOnDown();
        }
        
        public override Selectable FindSelectableOnLeft()
        {
            if (this.LeftSelectable != null)
            {
                if (LeftParent != null && LeftParent.childCount > 0)
                {
                    return GetChild(LeftParent, getLastChild);
                }

                return this.LeftSelectable;
            }

            return base.FindSelectableOnLeft();
        }
        
        public override Selectable FindSelectableOnRight()
        {
            if (this.RightSelectable != null)
            {
                if (RightParent != null && RightParent.childCount > 0)
                {
                    return GetChild(RightParent, getLastChild);
                }

                return this.RightSelectable;
            }

            return base.FindSelectableOnRight();
        }

        /// <summary>
        /// Callers only pass parents with childCount &gt; 0, so both indices are valid. With 3
        /// children, isLast picks index 2 and otherwise index 0. A child without a Selectable
        /// component yields null.
        /// </summary>
        private Selectable GetChild(Transform parent, bool isLast)
        {
            if (!isLast)
            {
                return parent.GetChild(0).GetComponent<Selectable>();
            }

            return parent.GetChild(parent.childCount - 1).GetComponent<Selectable>();
        }
    }
}
