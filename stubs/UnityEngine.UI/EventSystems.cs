// Stand-in for Unity's API: UnityEngine.EventSystems — the EventSystem (current, selection), UIBehaviour, the event data
// types and the handler interfaces. Events are delivered by StandIn.Ui (a test or the host), not by a pointer.
using System;
using System.Collections.Generic;
using System.Linq;
using StandIn;

namespace UnityEngine.EventSystems
{
    public partial class UIBehaviour
    {
        protected virtual void Awake() { }
        protected virtual void OnEnable() { }
        protected virtual void Start() { }
        protected virtual void OnDisable() { }
        protected virtual void OnDestroy() { }
        protected virtual void OnValidate() { }
        protected virtual void Reset() { }
        public virtual bool IsActive() => isActiveAndEnabled;
    }

    public class EventSystem : UIBehaviour
    {
        private static readonly List<EventSystem> systems = new List<EventSystem>();
        private GameObject selected;
        private bool selecting;

        static EventSystem() => Engine.Resetting += () => systems.Clear();

        /// <summary>The last enabled EventSystem.</summary>
        public static EventSystem current
        {
            // Unity keeps the first enabled EventSystem as current and only moves one forward when
            // current is set; here each newly enabled one takes over.
            get => systems.Count > 0 ? systems[systems.Count - 1] : null;
            set { systems.Remove(value); if (value != null) systems.Add(value); }
        }

        [SerializeField] private GameObject m_FirstSelected;
        public GameObject currentSelectedGameObject => selected;
        public bool alreadySelecting => selecting;

        protected override void OnEnable() => current = this;
        protected override void OnDisable() => systems.Remove(this);
        protected override void Start() { if (selected == null && m_FirstSelected) SetSelectedGameObject(m_FirstSelected); }

        public void SetSelectedGameObject(GameObject selected) => SetSelectedGameObject(selected, new BaseEventData(this));

        public void SetSelectedGameObject(GameObject selected, BaseEventData pointer)
        {
            if (selecting) { Debug.LogError("Attempting to select " + selected + "while already selecting an object."); return; }
            if (selected == this.selected) return;
            selecting = true;
            try
            {
                Ui.Deliver<IDeselectHandler>(this.selected, h => h.OnDeselect(pointer));
                this.selected = selected;
                Ui.Deliver<ISelectHandler>(selected, h => h.OnSelect(pointer));
            }
            finally { selecting = false; }
        }
    }

    /// <summary>
    /// Empty here; Unity's BaseInputModule declares the abstract Process that its EventSystem calls
    /// each frame, and no code shown here polls a module.
    /// </summary>
    public abstract class BaseInputModule : UIBehaviour
    {
    }

    public abstract class AbstractEventData
    {
    }

    public partial class BaseEventData : AbstractEventData
    {
        private readonly EventSystem system;
        public BaseEventData(EventSystem eventSystem) { system = eventSystem; }
        public GameObject selectedObject
        {
            get => system != null ? system.currentSelectedGameObject : null;
            set => system?.SetSelectedGameObject(value, this);
        }
    }

    public partial class PointerEventData
    {
        public enum InputButton { Left = 0, Right = 1, Middle = 2 }

        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }

        public GameObject pointerEnter { get; set; }
        public GameObject lastPress { get; private set; }
        public GameObject rawPointerPress { get; set; }
        public GameObject pointerClick { get; set; }
        public GameObject pointerPress { get => press; set { if (press != value) { lastPress = press; press = value; } } }
        private GameObject press;
        public List<GameObject> hovered = new List<GameObject>();
        public bool eligibleForClick { get; set; }
        public Vector2 position { get; set; }
        public int clickCount { get; set; }
        public InputButton button { get; set; }
    }

    public enum MoveDirection { Left = 0, Up = 1, Right = 2, Down = 3, None = 4 }

    public partial class AxisEventData
    {
        public AxisEventData(EventSystem eventSystem) : base(eventSystem) { moveVector = Vector2.zero; moveDir = MoveDirection.None; }
        public Vector2 moveVector { get; set; }
        public MoveDirection moveDir { get; set; }
    }

    public interface IEventSystemHandler { }
    public interface IPointerEnterHandler : IEventSystemHandler { void OnPointerEnter(PointerEventData eventData); }
    public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData eventData); }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
    public interface ISelectHandler : IEventSystemHandler { void OnSelect(BaseEventData eventData); }
    public interface IDeselectHandler : IEventSystemHandler { void OnDeselect(BaseEventData eventData); }
    public interface IMoveHandler : IEventSystemHandler { void OnMove(AxisEventData eventData); }
    public interface ISubmitHandler : IEventSystemHandler { void OnSubmit(BaseEventData eventData); }
    public interface ICancelHandler : IEventSystemHandler { void OnCancel(BaseEventData eventData); }
}
