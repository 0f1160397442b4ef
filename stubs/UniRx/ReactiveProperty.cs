// Stand-in for UniRx: ReactiveProperty<T> (a subscriber gets the current value at once; an equal value notifies nobody;
// Dispose completes it), ReadOnlyReactiveProperty<T>, the typed serializable ones, and ToReadOnlyReactiveProperty.
using System;
using System.Collections.Generic;
using UnityEngine;
using Rx = System.Reactive.Subjects;

namespace UniRx
{
    public interface IReadOnlyReactiveProperty<T> : IObservable<T>
    {
        T Value { get; }
        bool HasValue { get; }
    }

    public interface IReactiveProperty<T> : IReadOnlyReactiveProperty<T>
    {
        new T Value { get; set; }
    }

    [Serializable]
    public class ReactiveProperty<T> : IReactiveProperty<T>, IDisposable
    {
        [SerializeField] private T value;
        [NonSerialized] private Rx.Subject<T> publisher;
        [NonSerialized] private bool isDisposed;

        public ReactiveProperty() : this(default(T)) { }
        public ReactiveProperty(T initialValue) { value = initialValue; }

        protected virtual IEqualityComparer<T> EqualityComparer => EqualityComparer<T>.Default;

        public T Value
        {
            get => value;
            set
            {
                if (EqualityComparer.Equals(this.value, value)) return;
                SetValue(value);
                if (!isDisposed) publisher?.OnNext(this.value);
            }
        }

        public bool HasValue => true;

        public void SetValueAndForceNotify(T value)
        {
            SetValue(value);
            if (!isDisposed) publisher?.OnNext(this.value);
        }

        protected virtual void SetValue(T value) => this.value = value;

        public IDisposable Subscribe(IObserver<T> observer)
        {
            if (isDisposed) { observer.OnCompleted(); return Disposable.Empty; }
            observer.OnNext(value);
            return (publisher ??= new Rx.Subject<T>()).Subscribe(observer);
        }

        public void Dispose()
        {
            if (isDisposed) return;
            isDisposed = true;
            publisher?.OnCompleted();
            publisher = null;
        }

        public override string ToString() => value == null ? "(null)" : value.ToString();
    }

    /// <summary>Holds the last value of its source: a subscriber gets it at once (when there is one), then each new one.</summary>
    public class ReadOnlyReactiveProperty<T> : IReadOnlyReactiveProperty<T>, IDisposable
    {
        private readonly Rx.Subject<T> publisher = new Rx.Subject<T>();
        private readonly IDisposable connection;
        private readonly bool distinct;
        private T value;
        private bool hasValue, completed, isDisposed;

        public ReadOnlyReactiveProperty(IObservable<T> source) : this(source, true) { }
        public ReadOnlyReactiveProperty(IObservable<T> source, bool distinctUntilChanged) : this(source, default, false, distinctUntilChanged) { }
        public ReadOnlyReactiveProperty(IObservable<T> source, T initialValue) : this(source, initialValue, true, true) { }

        private ReadOnlyReactiveProperty(IObservable<T> source, T initialValue, bool initial, bool distinctUntilChanged)
        {
            value = initialValue;
            hasValue = initial;
            distinct = distinctUntilChanged;
            connection = source.SubscribeSafe(System.Reactive.Observer.Create<T>(OnSourceNext, publisher.OnError, OnSourceCompleted));
        }

        public T Value => value;
        public bool HasValue => hasValue;

        private void OnSourceNext(T next)
        {
            if (hasValue && distinct && EqualityComparer<T>.Default.Equals(value, next)) return;
            value = next;
            hasValue = true;
            if (!isDisposed) publisher.OnNext(next);
        }

        private void OnSourceCompleted() { completed = true; publisher.OnCompleted(); }

        public IDisposable Subscribe(IObserver<T> observer)
        {
            if (isDisposed || completed)
            {
                if (hasValue && completed && !isDisposed) observer.OnNext(value);
                observer.OnCompleted();
                return Disposable.Empty;
            }
            if (hasValue) observer.OnNext(value);
            return publisher.Subscribe(observer);
        }

        public void Dispose()
        {
            if (isDisposed) return;
            isDisposed = true;
            connection.Dispose();
            publisher.OnCompleted();
        }

        public override string ToString() => value == null ? "(null)" : value.ToString();
    }

    [Serializable] public class IntReactiveProperty : ReactiveProperty<int> { public IntReactiveProperty() { } public IntReactiveProperty(int initialValue) : base(initialValue) { } }
    /// <summary>
    /// Only a parameterless constructor exists here; UniRx's FloatReactiveProperty and
    /// Vector2ReactiveProperty also take an initial value.
    /// </summary>
    [Serializable] public class FloatReactiveProperty : ReactiveProperty<float> { public FloatReactiveProperty() { } }
    [Serializable] public class Vector2ReactiveProperty : ReactiveProperty<Vector2> { public Vector2ReactiveProperty() { } }

    public static class ReactivePropertyExtensions
    {
        public static ReadOnlyReactiveProperty<T> ToReadOnlyReactiveProperty<T>(this IObservable<T> source) => new ReadOnlyReactiveProperty<T>(source);
        public static ReadOnlyReactiveProperty<T> ToReadOnlyReactiveProperty<T>(this IObservable<T> source, T initialValue) => new ReadOnlyReactiveProperty<T>(source, initialValue);
    }
}
