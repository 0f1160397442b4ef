// Stand-in for UniRx.Triggers: small MonoBehaviour trigger components, added to the object on first use, that turn the
// engine's messages (Update, OnEnable, OnTriggerEnter2D, OnSelect, ...) into observables; each completes when destroyed.
using System;
using UnityEngine;
using UnityEngine.EventSystems;

namespace UniRx.Triggers
{
    /// <summary>
    /// This stub's base only completes the subclass's subjects on destroy; UniRx's
    /// ObservableTriggerBase also offers AwakeAsObservable, StartAsObservable and
    /// OnDestroyAsObservable.
    /// </summary>
    public abstract class ObservableTriggerBase : MonoBehaviour
    {
        private void OnDestroy() => RaiseOnCompletedOnDestroy();

        protected abstract void RaiseOnCompletedOnDestroy();

        protected static IObservable<T> Get<T>(ref Subject<T> subject) => subject ??= new Subject<T>();
        protected static void Raise<T>(Subject<T> subject, T value) => subject?.OnNext(value);
        protected static void Complete<T>(Subject<T> subject) => subject?.OnCompleted();
    }

    /// <summary>What AddTo(GameObject) uses: disposes what it holds when the object is destroyed, also if it never woke.</summary>
    public sealed class ObservableDestroyTrigger : MonoBehaviour
    {
        /// <summary>
        /// This stub only collects disposables to dispose on destroy; UniRx's
        /// ObservableDestroyTrigger also has OnDestroyAsObservable and ForceRaiseOnDestroy.
        /// </summary>
        private readonly CompositeDisposable disposables = new CompositeDisposable();
        private IDisposable monitor;
        private bool activated, called;

        private void Awake() { activated = true; monitor?.Dispose(); }

        public void AddDisposableOnDestroy(IDisposable disposable)
        {
            // Here a trigger that is already destroyed but whose OnDestroy has not run also
            // disposes the argument at once; UniRx's AddDisposableOnDestroy checks only whether
            // OnDestroy has run.
            if (called || this == null) { disposable.Dispose(); return; }
            disposables.Add(disposable);
            // An object that never woke gets no OnDestroy message: watch it each frame until it wakes or is gone.
            if (!activated && monitor == null)
                monitor = MainLoop.Every(FrameCountType.EndOfFrame, () => { if (this == null) OnDestroy(); });
        }

        private void OnDestroy()
        {
            if (called) return;
            called = true;
            monitor?.Dispose();
            disposables.Dispose();
        }
    }

    public sealed class ObservableUpdateTrigger : ObservableTriggerBase
    {
        private Subject<Unit> update;
        private void Update() => Raise(update, Unit.Default);
        public IObservable<Unit> UpdateAsObservable() => Get(ref update);
        protected override void RaiseOnCompletedOnDestroy() => Complete(update);
    }

    public sealed class ObservableEnableTrigger : ObservableTriggerBase
    {
        private Subject<Unit> onEnable, onDisable;
        private void OnEnable() => Raise(onEnable, Unit.Default);
        private void OnDisable() => Raise(onDisable, Unit.Default);
        public IObservable<Unit> OnEnableAsObservable() => Get(ref onEnable);
        public IObservable<Unit> OnDisableAsObservable() => Get(ref onDisable);
        protected override void RaiseOnCompletedOnDestroy() { Complete(onEnable); Complete(onDisable); }
    }

    public sealed class ObservableTrigger2DTrigger : ObservableTriggerBase
    {
        private Subject<Collider2D> enter, stay, exit;
        private void OnTriggerEnter2D(Collider2D other) => Raise(enter, other);
        private void OnTriggerStay2D(Collider2D other) => Raise(stay, other);
        private void OnTriggerExit2D(Collider2D other) => Raise(exit, other);
        public IObservable<Collider2D> OnTriggerEnter2DAsObservable() => Get(ref enter);
        public IObservable<Collider2D> OnTriggerStay2DAsObservable() => Get(ref stay);
        public IObservable<Collider2D> OnTriggerExit2DAsObservable() => Get(ref exit);
        protected override void RaiseOnCompletedOnDestroy() { Complete(enter); Complete(stay); Complete(exit); }
    }

    public sealed class ObservableCollision2DTrigger : ObservableTriggerBase
    {
        private Subject<Collision2D> enter, stay, exit;
        private void OnCollisionEnter2D(Collision2D other) => Raise(enter, other);
        private void OnCollisionStay2D(Collision2D other) => Raise(stay, other);
        private void OnCollisionExit2D(Collision2D other) => Raise(exit, other);
        public IObservable<Collision2D> OnCollisionEnter2DAsObservable() => Get(ref enter);
        public IObservable<Collision2D> OnCollisionStay2DAsObservable() => Get(ref stay);
        public IObservable<Collision2D> OnCollisionExit2DAsObservable() => Get(ref exit);
        protected override void RaiseOnCompletedOnDestroy() { Complete(enter); Complete(stay); Complete(exit); }
    }

    public sealed class ObservableVisibleTrigger : ObservableTriggerBase
    {
        private Subject<Unit> visible, invisible;
        private void OnBecameVisible() => Raise(visible, Unit.Default);
        private void OnBecameInvisible() => Raise(invisible, Unit.Default);
        public IObservable<Unit> OnBecameVisibleAsObservable() => Get(ref visible);
        public IObservable<Unit> OnBecameInvisibleAsObservable() => Get(ref invisible);
        protected override void RaiseOnCompletedOnDestroy() { Complete(visible); Complete(invisible); }
    }

    public sealed class ObservableTransformChangedTrigger : ObservableTriggerBase
    {
        private Subject<Unit> childrenChanged;
        private void OnTransformChildrenChanged() => Raise(childrenChanged, Unit.Default);
        public IObservable<Unit> OnTransformChildrenChangedAsObservable() => Get(ref childrenChanged);
        protected override void RaiseOnCompletedOnDestroy() => Complete(childrenChanged);
    }

    public sealed class ObservableSelectTrigger : ObservableTriggerBase, ISelectHandler
    {
        private Subject<BaseEventData> select;
        public void OnSelect(BaseEventData eventData) => Raise(select, eventData);
        public IObservable<BaseEventData> OnSelectAsObservable() => Get(ref select);
        protected override void RaiseOnCompletedOnDestroy() => Complete(select);
    }

    public sealed class ObservableDeselectTrigger : ObservableTriggerBase, IDeselectHandler
    {
        private Subject<BaseEventData> deselect;
        public void OnDeselect(BaseEventData eventData) => Raise(deselect, eventData);
        public IObservable<BaseEventData> OnDeselectAsObservable() => Get(ref deselect);
        protected override void RaiseOnCompletedOnDestroy() => Complete(deselect);
    }

    public static class ObservableTriggerExtensions
    {
        private static T Trigger<T>(GameObject gameObject) where T : Component =>
            gameObject.GetComponent<T>() ?? gameObject.AddComponent<T>();

        private static IObservable<TR> On<T, TR>(Component component, Func<T, IObservable<TR>> get) where T : Component =>
            component == null || component.gameObject == null ? Observable.Empty<TR>() : get(Trigger<T>(component.gameObject));

        private static IObservable<TR> On<T, TR>(GameObject gameObject, Func<T, IObservable<TR>> get) where T : Component =>
            gameObject == null ? Observable.Empty<TR>() : get(Trigger<T>(gameObject));

        public static IObservable<Unit> UpdateAsObservable(this Component c) => On<ObservableUpdateTrigger, Unit>(c, t => t.UpdateAsObservable());
        public static IObservable<Unit> UpdateAsObservable(this GameObject g) => On<ObservableUpdateTrigger, Unit>(g, t => t.UpdateAsObservable());
        public static IObservable<Unit> OnEnableAsObservable(this Component c) => On<ObservableEnableTrigger, Unit>(c, t => t.OnEnableAsObservable());
        public static IObservable<Unit> OnDisableAsObservable(this Component c) => On<ObservableEnableTrigger, Unit>(c, t => t.OnDisableAsObservable());
        public static IObservable<Unit> OnDisableAsObservable(this GameObject g) => On<ObservableEnableTrigger, Unit>(g, t => t.OnDisableAsObservable());

        public static IObservable<Collider2D> OnTriggerEnter2DAsObservable(this Component c) => On<ObservableTrigger2DTrigger, Collider2D>(c, t => t.OnTriggerEnter2DAsObservable());
        public static IObservable<Collider2D> OnTriggerEnter2DAsObservable(this GameObject g) => On<ObservableTrigger2DTrigger, Collider2D>(g, t => t.OnTriggerEnter2DAsObservable());
        public static IObservable<Collider2D> OnTriggerStay2DAsObservable(this Component c) => On<ObservableTrigger2DTrigger, Collider2D>(c, t => t.OnTriggerStay2DAsObservable());
        public static IObservable<Collider2D> OnTriggerStay2DAsObservable(this GameObject g) => On<ObservableTrigger2DTrigger, Collider2D>(g, t => t.OnTriggerStay2DAsObservable());
        public static IObservable<Collider2D> OnTriggerExit2DAsObservable(this Component c) => On<ObservableTrigger2DTrigger, Collider2D>(c, t => t.OnTriggerExit2DAsObservable());
        public static IObservable<Collider2D> OnTriggerExit2DAsObservable(this GameObject g) => On<ObservableTrigger2DTrigger, Collider2D>(g, t => t.OnTriggerExit2DAsObservable());

        public static IObservable<Collision2D> OnCollisionEnter2DAsObservable(this Component c) => On<ObservableCollision2DTrigger, Collision2D>(c, t => t.OnCollisionEnter2DAsObservable());
        public static IObservable<Collision2D> OnCollisionEnter2DAsObservable(this GameObject g) => On<ObservableCollision2DTrigger, Collision2D>(g, t => t.OnCollisionEnter2DAsObservable());
        public static IObservable<Collision2D> OnCollisionStay2DAsObservable(this Component c) => On<ObservableCollision2DTrigger, Collision2D>(c, t => t.OnCollisionStay2DAsObservable());
        public static IObservable<Collision2D> OnCollisionExit2DAsObservable(this Component c) => On<ObservableCollision2DTrigger, Collision2D>(c, t => t.OnCollisionExit2DAsObservable());

        public static IObservable<Unit> OnBecameVisibleAsObservable(this Component c) => On<ObservableVisibleTrigger, Unit>(c, t => t.OnBecameVisibleAsObservable());
        public static IObservable<Unit> OnBecameInvisibleAsObservable(this Component c) => On<ObservableVisibleTrigger, Unit>(c, t => t.OnBecameInvisibleAsObservable());

        public static IObservable<Unit> OnTransformChildrenChangedAsObservable(this Component c) => On<ObservableTransformChangedTrigger, Unit>(c, t => t.OnTransformChildrenChangedAsObservable());

        public static IObservable<BaseEventData> OnSelectAsObservable(this UIBehaviour c) => On<ObservableSelectTrigger, BaseEventData>(c, t => t.OnSelectAsObservable());
        public static IObservable<BaseEventData> OnDeselectAsObservable(this UIBehaviour c) => On<ObservableDeselectTrigger, BaseEventData>(c, t => t.OnDeselectAsObservable());
    }
}
