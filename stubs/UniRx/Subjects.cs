// Stand-in for UniRx: Unit, Pair<T> and the subjects (Subject<T>, BehaviorSubject<T>), each holding a System.Reactive subject.
using System;
using Rx = System.Reactive.Subjects;

namespace UniRx
{
    [Serializable]
    public struct Unit : IEquatable<Unit>
    {
        public static Unit Default => default;
        public bool Equals(Unit other) => true;
        public override bool Equals(object obj) => obj is Unit;
        public override int GetHashCode() => 0;
        public override string ToString() => "()";
        public static bool operator ==(Unit a, Unit b) => true;
        public static bool operator !=(Unit a, Unit b) => false;
    }

    /// <summary>The value before and the value now, as Pairwise gives them.</summary>
    [Serializable]
    public readonly struct Pair<T> : IEquatable<Pair<T>>
    {
        public T Previous { get; }
        public T Current { get; }
        public Pair(T previous, T current) { Previous = previous; Current = current; }
        public bool Equals(Pair<T> other) =>
            System.Collections.Generic.EqualityComparer<T>.Default.Equals(Previous, other.Previous) &&
            System.Collections.Generic.EqualityComparer<T>.Default.Equals(Current, other.Current);
        public override bool Equals(object obj) => obj is Pair<T> p && Equals(p);
        public override int GetHashCode() => (Previous, Current).GetHashCode();
        public override string ToString() => $"({Previous}, {Current})";
    }

    public interface ISubject<TSource, TResult> : IObserver<TSource>, IObservable<TResult> { }
    public interface ISubject<T> : ISubject<T, T>, IObserver<T>, IObservable<T> { }

    /// <summary>
    /// This stub has no HasObservers property, unlike UniRx's Subject.
    /// </summary>
    public sealed class Subject<T> : ISubject<T>, IDisposable
    {
        private readonly Rx.Subject<T> inner = new Rx.Subject<T>();
        public void OnNext(T value) => inner.OnNext(value);
        public void OnError(Exception error) => inner.OnError(error ?? throw new ArgumentNullException(nameof(error)));
        public void OnCompleted() => inner.OnCompleted();
        public IDisposable Subscribe(IObserver<T> observer) => inner.Subscribe(observer);
        public void Dispose() => inner.Dispose();
    }

    /// <summary>
    /// This stub has no Value property, unlike UniRx's BehaviorSubject, which exposes its latest
    /// value.
    /// </summary>
    public sealed class BehaviorSubject<T> : ISubject<T>, IDisposable
    {
        private readonly Rx.BehaviorSubject<T> inner;
        public BehaviorSubject(T defaultValue) { inner = new Rx.BehaviorSubject<T>(defaultValue); }
        public void OnNext(T value) => inner.OnNext(value);
        public void OnError(Exception error) => inner.OnError(error ?? throw new ArgumentNullException(nameof(error)));
        public void OnCompleted() => inner.OnCompleted();
        public IDisposable Subscribe(IObserver<T> observer) => inner.Subscribe(observer);
        public void Dispose() => inner.Dispose();
    }
}
