// The UI stand-in's driving class, outside Unity's API: what a pointer or a navigation key would deliver to the UI
// (click, submit, select, move, enter/exit), called by the tests and the host.
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;

namespace StandIn
{
    public static class Ui
    {
        /// <summary>Calls the handler on every active and enabled component of the object that implements it, as ExecuteEvents does.</summary>
        internal static bool Deliver<T>(GameObject target, Action<T> call) where T : IEventSystemHandler
        {
            if (!target) return false;
            bool any = false;
            foreach (var c in target.GetComponents<Component>().OfType<T>().ToList())
            {
                if (c is Behaviour b && !b.isActiveAndEnabled) continue;
                any = true;
                try { call(c); }
                catch (Exception e) { Engine.Report(e); }
            }
            return any;
        }

        /// <summary>The object itself or the nearest parent that handles T, as ExecuteEvents.GetEventHandler finds it.</summary>
        private static GameObject HandlerOf<T>(GameObject target) where T : IEventSystemHandler
        {
            for (var t = target ? target.transform : null; t != null; t = t.parent)
                if (t.GetComponents<Component>().Any(c => c is T && (!(c is Behaviour b) || b.isActiveAndEnabled))) return t.gameObject;
            return null;
        }

        private static EventSystem Current => EventSystem.current;

        /// <summary>Sets a listener as a scene or prefab file holds it (the editor's persistent listener): the target's public method by name.</summary>
        public static void AddPersistentListener(UnityEngine.Events.UnityEventBase unityEvent, UnityEngine.Object target, string methodName) =>
            unityEvent.AddPersistent(target, methodName);

        public static PointerEventData Pointer(GameObject target, PointerEventData.InputButton button = PointerEventData.InputButton.Left) =>
            new PointerEventData(Current)
            {
                button = button, pointerEnter = target, clickCount = 1,
                position = target ? (Vector2)target.transform.position : Vector2.zero
            };

        /// <summary>A full pointer click on the object: enter, down, up, click (on the handler found upward from it), as a player's click.</summary>
        public static void Click(GameObject target, PointerEventData.InputButton button = PointerEventData.InputButton.Left)
        {
            if (!target || !target.activeInHierarchy) return;
            var data = Pointer(target, button);
            Enter(target, data);
            // Unity's input module first deselects the current selection when the pressed object's
            // ISelectHandler is another object; this does not.
            var down = HandlerOf<IPointerDownHandler>(target);
            var click = HandlerOf<IPointerClickHandler>(target);
            data.pointerPress = down ?? click;
            data.rawPointerPress = target;
            data.eligibleForClick = true;
            Deliver<IPointerDownHandler>(down, h => h.OnPointerDown(data));
            // Unity's input module sends pointer-up to pointerPress, the down handler, and sends
            // the click only when that is also the click handler; here each goes to its own
            // handler.
            Deliver<IPointerUpHandler>(HandlerOf<IPointerUpHandler>(target), h => h.OnPointerUp(data));
            data.pointerClick = click;
            Deliver<IPointerClickHandler>(click, h => h.OnPointerClick(data));
        }

        public static void Enter(GameObject target, PointerEventData data = null)
        {
            data ??= Pointer(target);
            for (var t = target ? target.transform : null; t != null; t = t.parent)
            {
                if (!data.hovered.Contains(t.gameObject)) data.hovered.Add(t.gameObject);
                Deliver<IPointerEnterHandler>(t.gameObject, h => h.OnPointerEnter(data));
            }
        }

        public static void Exit(GameObject target, PointerEventData data = null)
        {
            data ??= Pointer(target);
            for (var t = target ? target.transform : null; t != null; t = t.parent)
                Deliver<IPointerExitHandler>(t.gameObject, h => h.OnPointerExit(data));
        }

        /// <summary>Makes the object the EventSystem's selection (deselecting the old one), as a navigation key or Select() would.</summary>
        public static void Select(GameObject target) => Current?.SetSelectedGameObject(target);

        /// <summary>Submit (the confirm key) on the given object, or on the current selection.</summary>
        public static void Submit(GameObject target = null)
        {
            target ??= Current?.currentSelectedGameObject;
            var data = new BaseEventData(Current);
            Deliver<ISubmitHandler>(HandlerOf<ISubmitHandler>(target), h => h.OnSubmit(data));
        }

        /// <summary>Cancel (the back key) on the given object, or on the current selection.</summary>
        public static void Cancel(GameObject target = null)
        {
            target ??= Current?.currentSelectedGameObject;
            var data = new BaseEventData(Current);
            Deliver<ICancelHandler>(HandlerOf<ICancelHandler>(target), h => h.OnCancel(data));
        }

        /// <summary>A navigation move from the current selection (or the given object), as the arrow keys send it.</summary>
        public static void Move(MoveDirection direction, GameObject target = null)
        {
            target ??= Current?.currentSelectedGameObject;
            var v = direction switch
            {
                MoveDirection.Left => Vector2.left, MoveDirection.Right => Vector2.right,
                MoveDirection.Up => Vector2.up, MoveDirection.Down => Vector2.down, _ => Vector2.zero
            };
            var data = new AxisEventData(Current) { moveDir = direction, moveVector = v };
            Deliver<IMoveHandler>(HandlerOf<IMoveHandler>(target), h => h.OnMove(data));
        }
    }
}
