// Stand-in for UniRx: its disposables (CompositeDisposable, Disposable, SerialDisposable) over System.Reactive.Disposables,
// and AddTo, which ties a subscription to a collection or to a GameObject's life (disposed when it is destroyed).
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Rx = System.Reactive.Disposables;

namespace UniRx
{
    public interface ICancelable : IDisposable
    {
        bool IsDisposed { get; }
    }

    public static class Disposable
    {
        public static readonly IDisposable Empty = Rx.Disposable.Empty;
        public static IDisposable Create(Action disposeAction) => Rx.Disposable.Create(disposeAction);
    }

    public sealed class CompositeDisposable : ICollection<IDisposable>, ICancelable
    {
        private readonly Rx.CompositeDisposable inner;
        public CompositeDisposable() { inner = new Rx.CompositeDisposable(); }
        public CompositeDisposable(params IDisposable[] disposables) { inner = new Rx.CompositeDisposable(disposables); }

        public int Count => inner.Count;
        public bool IsReadOnly => false;
        public bool IsDisposed => inner.IsDisposed;
        /// <summary>Adds the item; if this is disposed already, the item is disposed at once.</summary>
        public void Add(IDisposable item) => inner.Add(item);
        /// <summary>Removes the item and disposes it; false if it was not here.</summary>
        public bool Remove(IDisposable item) => inner.Remove(item);
        /// <summary>Disposes and removes every item; this stays usable.</summary>
        public void Clear() => inner.Clear();
        public bool Contains(IDisposable item) => inner.Contains(item);
        public void CopyTo(IDisposable[] array, int arrayIndex) => inner.CopyTo(array, arrayIndex);
        public void Dispose() => inner.Dispose();
        public IEnumerator<IDisposable> GetEnumerator() => inner.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public sealed class SerialDisposable : ICancelable
    {
        private readonly Rx.SerialDisposable inner = new Rx.SerialDisposable();
        public bool IsDisposed => inner.IsDisposed;
        /// <summary>Setting it disposes the one held before (or the new one, if this is disposed).</summary>
        public IDisposable Disposable { get => inner.Disposable; set => inner.Disposable = value; }
        public void Dispose() => inner.Dispose();
    }

    public static class DisposableExtensions
    {
        public static T AddTo<T>(this T disposable, ICollection<IDisposable> container) where T : IDisposable
        {
            if (disposable == null) throw new ArgumentNullException(nameof(disposable));
            if (container == null) throw new ArgumentNullException(nameof(container));
            container.Add(disposable);
            return disposable;
        }

        /// <summary>Disposes it when the GameObject is destroyed (at once if it is destroyed already).</summary>
        public static T AddTo<T>(this T disposable, GameObject gameObject) where T : IDisposable
        {
            if (disposable == null) throw new ArgumentNullException(nameof(disposable));
            if (gameObject == null) { disposable.Dispose(); return disposable; }
            var trigger = gameObject.GetComponent<Triggers.ObservableDestroyTrigger>() ?? gameObject.AddComponent<Triggers.ObservableDestroyTrigger>();
            trigger.AddDisposableOnDestroy(disposable);
            return disposable;
        }

        public static T AddTo<T>(this T disposable, Component gameObjectComponent) where T : IDisposable
        {
            if (disposable == null) throw new ArgumentNullException(nameof(disposable));
            if (gameObjectComponent == null) { disposable.Dispose(); return disposable; }
            return AddTo(disposable, gameObjectComponent.gameObject);
        }
    }
}
