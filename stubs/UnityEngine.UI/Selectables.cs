// Stand-in for Unity's API: UnityEngine.UI selectables — Selectable (interactable, selection, navigation), Button, Toggle,
// Slider. Each keeps its value and raises onValueChanged only on a change; a click or submit is
// delivered by StandIn.Ui.
using System;
using System.Collections.Generic;
using System.Linq;
using StandIn;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [Serializable]
    public struct Navigation : IEquatable<Navigation>
    {
        [Flags] public enum Mode { None = 0, Horizontal = 1, Vertical = 2, Automatic = 3, Explicit = 4 }

        [SerializeField] private Mode m_Mode;
        [SerializeField] private Selectable m_SelectOnUp, m_SelectOnDown, m_SelectOnLeft, m_SelectOnRight;

        public Mode mode { get => m_Mode; set => m_Mode = value; }
        public Selectable selectOnUp { get => m_SelectOnUp; set => m_SelectOnUp = value; }
        public Selectable selectOnDown { get => m_SelectOnDown; set => m_SelectOnDown = value; }
        public Selectable selectOnLeft { get => m_SelectOnLeft; set => m_SelectOnLeft = value; }
        public Selectable selectOnRight { get => m_SelectOnRight; set => m_SelectOnRight = value; }
        public static Navigation defaultNavigation => new Navigation { m_Mode = Mode.Automatic };

        public bool Equals(Navigation other) => mode == other.mode && selectOnUp == other.selectOnUp && selectOnDown == other.selectOnDown &&
                                                selectOnLeft == other.selectOnLeft && selectOnRight == other.selectOnRight;
    }

    public partial class Selectable : IMoveHandler, IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler, IPointerExitHandler, ISelectHandler, IDeselectHandler
    {
        private static readonly List<Selectable> selectables = new List<Selectable>();
        static Selectable() => Engine.Resetting += () => selectables.Clear();

        [SerializeField] private Navigation m_Navigation = Navigation.defaultNavigation;
        [SerializeField] private bool m_Interactable = true;
        private bool hasSelection, isPointerInside, isPointerDown;

        public Navigation navigation { get => m_Navigation; set => m_Navigation = value; }

        public bool interactable
        {
            get => m_Interactable;
            // Unity's setter also reapplies the visual state transition (color tint, sprite swap
            // or animation). This stub has no transitions, so the only effect is clearing the
            // selection.
            set
            {
                if (m_Interactable == value) return;
                m_Interactable = value;
                if (!value && EventSystem.current != null && EventSystem.current.currentSelectedGameObject == gameObject)
                    EventSystem.current.SetSelectedGameObject(null);
            }
        }

        /// <summary>Interactable, and no enabled CanvasGroup above it (up to one that ignores its parents) forbids interaction.</summary>
        public virtual bool IsInteractable()
        {
            if (!m_Interactable) return false;
            for (var t = transform; t != null; t = t.parent)
            {
                bool stop = false;
                foreach (var g in t.GetComponents<CanvasGroup>())
                {
                    if (!g.enabled) continue;
                    if (!g.interactable) return false;
                    stop |= g.ignoreParentGroups;
                }
                if (stop) break;
            }
            return true;
        }

        protected override void OnEnable() { if (!selectables.Contains(this)) selectables.Add(this); }
        protected override void OnDisable()
        {
            selectables.Remove(this);
            hasSelection = isPointerInside = isPointerDown = false;
        }

        public virtual void Select()
        {
            var es = EventSystem.current;
            if (es == null || es.alreadySelecting) return;
            es.SetSelectedGameObject(gameObject);
        }

        // ---- navigation ----

        public Selectable FindSelectable(Vector3 dir)
        {
            // Distances here run between transform positions. Unity measures from the point on
            // this object's rect edge in the move direction to each candidate's rect center, so
            // large or close elements can rank differently there.
            dir = dir.normalized;
            var pos = transform.position;
            Selectable best = null;
            float bestScore = float.NegativeInfinity;
            foreach (var s in selectables)
            {
                if (s == this || !s.IsInteractable() || s.navigation.mode == Navigation.Mode.None || !s.IsActive()) continue;
                var v = s.transform.position - pos;
                float dot = Vector3.Dot(dir, v);
                if (dot <= 0f) continue;
                float score = dot / v.sqrMagnitude;
                if (score > bestScore) { bestScore = score; best = s; }
            }
            return best;
        }

        private Selectable Find(Selectable explicitTarget, Navigation.Mode axis, Vector3 dir) =>
            m_Navigation.mode == Navigation.Mode.Explicit ? explicitTarget
            : (m_Navigation.mode & axis) != 0 ? FindSelectable(transform.rotation * dir) : null;

        public virtual Selectable FindSelectableOnLeft() => Find(m_Navigation.selectOnLeft, Navigation.Mode.Horizontal, Vector3.left);
        public virtual Selectable FindSelectableOnRight() => Find(m_Navigation.selectOnRight, Navigation.Mode.Horizontal, Vector3.right);
        public virtual Selectable FindSelectableOnUp() => Find(m_Navigation.selectOnUp, Navigation.Mode.Vertical, Vector3.up);
        public virtual Selectable FindSelectableOnDown() => Find(m_Navigation.selectOnDown, Navigation.Mode.Vertical, Vector3.down);

        public virtual void OnMove(AxisEventData eventData)
        {
            var next = eventData.moveDir switch
            {
                MoveDirection.Left => FindSelectableOnLeft(),
                MoveDirection.Right => FindSelectableOnRight(),
                MoveDirection.Up => FindSelectableOnUp(),
                MoveDirection.Down => FindSelectableOnDown(),
                _ => null
            };
            if (next != null && next.IsActive()) eventData.selectedObject = next.gameObject;
        }

        // ---- pointer and selection ----

        public virtual void OnPointerDown(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left) return;
            if (IsInteractable() && navigation.mode != Navigation.Mode.None && EventSystem.current != null)
                EventSystem.current.SetSelectedGameObject(gameObject, eventData);
            isPointerDown = true;
        }
        public virtual void OnPointerUp(PointerEventData eventData) { if (eventData.button == PointerEventData.InputButton.Left) isPointerDown = false; }
        public virtual void OnPointerEnter(PointerEventData eventData) => isPointerInside = true;
        public virtual void OnPointerExit(PointerEventData eventData) => isPointerInside = false;
        public virtual void OnSelect(BaseEventData eventData) => hasSelection = true;
        public virtual void OnDeselect(BaseEventData eventData) => hasSelection = false;
    }

    public partial class Button : IPointerClickHandler, ISubmitHandler
    {
        [Serializable] public class ButtonClickedEvent : UnityEvent { }

        [SerializeField] private ButtonClickedEvent m_OnClick = new ButtonClickedEvent();
        public ButtonClickedEvent onClick { get => m_OnClick; set => m_OnClick = value; }

        private void Press()
        {
            if (!IsActive() || !IsInteractable()) return;
            m_OnClick.Invoke();
        }

        public virtual void OnPointerClick(PointerEventData eventData) { if (eventData.button == PointerEventData.InputButton.Left) Press(); }
        public virtual void OnSubmit(BaseEventData eventData) => Press();
    }

    public partial class Toggle : IPointerClickHandler, ISubmitHandler
    {
        [Serializable] public class ToggleEvent : UnityEvent<bool> { }

        [SerializeField] private bool m_IsOn;
        public ToggleEvent onValueChanged = new ToggleEvent();

        public bool isOn { get => m_IsOn; set => Set(value, true); }

        private void Set(bool value, bool notify)
        {
            // No ToggleGroup or checkmark graphic is involved. Unity's Toggle.Set can also keep a
            // group member on and notify its group.
            if (m_IsOn == value) return;
            m_IsOn = value;
            if (notify) onValueChanged.Invoke(m_IsOn);
        }

        private void InternalToggle()
        {
            if (!IsActive() || !IsInteractable()) return;
            isOn = !isOn;
        }

        public virtual void OnPointerClick(PointerEventData eventData) { if (eventData.button == PointerEventData.InputButton.Left) InternalToggle(); }
        public virtual void OnSubmit(BaseEventData eventData) => InternalToggle();
    }

    public partial class Slider
    {
        public enum Direction { LeftToRight = 0, RightToLeft = 1, BottomToTop = 2, TopToBottom = 3 }
        [Serializable] public class SliderEvent : UnityEvent<float> { }

        [SerializeField] private float m_MinValue, m_MaxValue = 1f, m_Value;
        [SerializeField] private bool m_WholeNumbers;
        [SerializeField] private SliderEvent m_OnValueChanged = new SliderEvent();
        public Direction direction { get; set; }

        public SliderEvent onValueChanged { get => m_OnValueChanged; set => m_OnValueChanged = value; }
        public bool wholeNumbers { get => m_WholeNumbers; set => m_WholeNumbers = value; }
        public float maxValue { get => m_MaxValue; set { if (m_MaxValue == value) return; m_MaxValue = value; Set(m_Value, true); } }
        public virtual float value { get => m_WholeNumbers ? Mathf.Round(m_Value) : m_Value; set => Set(value, true); }
        public virtual void SetValueWithoutNotify(float input) => Set(input, false);

        protected virtual void Set(float input, bool sendCallback = true)
        {
            // The bounds are ordered first, so a minimum above the maximum still clamps into the
            // span between them. Unity's Slider passes minValue and maxValue to Mathf.Clamp as
            // given.
            float v = Mathf.Clamp(input, Math.Min(m_MinValue, m_MaxValue), Math.Max(m_MinValue, m_MaxValue));
            if (m_WholeNumbers) v = Mathf.Round(v);
            if (m_Value == v) return;
            m_Value = v;
            if (sendCallback) m_OnValueChanged.Invoke(v);
        }

        private bool horizontal => direction == Direction.LeftToRight || direction == Direction.RightToLeft;
        private bool reversed => direction == Direction.RightToLeft || direction == Direction.TopToBottom;
        private float stepSize => m_WholeNumbers ? 1f : (m_MaxValue - m_MinValue) * 0.1f;

        public override void OnMove(AxisEventData eventData)
        {
            if (!IsActive() || !IsInteractable()) { base.OnMove(eventData); return; }
            // Here the mode alone decides, and any mode but Explicit steps the value. Unity steps
            // it only when the matching FindSelectableOn call finds nothing, which its Slider
            // forces in Automatic mode. So in Unity a Horizontal or Vertical slider with a
            // neighbour navigates, and an Explicit one without a target steps.
            int sign = eventData.moveDir switch
            {
                MoveDirection.Left when horizontal && navigation.mode != Navigation.Mode.Explicit => reversed ? 1 : -1,
                MoveDirection.Right when horizontal && navigation.mode != Navigation.Mode.Explicit => reversed ? -1 : 1,
                MoveDirection.Up when !horizontal && navigation.mode != Navigation.Mode.Explicit => reversed ? -1 : 1,
                MoveDirection.Down when !horizontal && navigation.mode != Navigation.Mode.Explicit => reversed ? 1 : -1,
                _ => 0
            };
            if (sign == 0) base.OnMove(eventData);
            else Set(value + sign * stepSize);
        }
    }
}
