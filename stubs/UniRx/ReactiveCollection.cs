// Stand-in for UniRx: ReactiveCollection<T> and ReactiveDictionary<TKey, TValue>, which report their adds, removes and
// count changes as observables, and the event types those carry.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Rx = System.Reactive.Subjects;

namespace UniRx
{
    public readonly struct CollectionAddEvent<T>
    {
        public int Index { get; }
        public T Value { get; }
        public CollectionAddEvent(int index, T value) { Index = index; Value = value; }
        public override string ToString() => $"Index:{Index} Value:{Value}";
    }

    public readonly struct CollectionRemoveEvent<T>
    {
        public int Index { get; }
        public T Value { get; }
        public CollectionRemoveEvent(int index, T value) { Index = index; Value = value; }
        public override string ToString() => $"Index:{Index} Value:{Value}";
    }

    public readonly struct CollectionReplaceEvent<T>
    {
        public int Index { get; }
        public T OldValue { get; }
        public T NewValue { get; }
        public CollectionReplaceEvent(int index, T oldValue, T newValue) { Index = index; OldValue = oldValue; NewValue = newValue; }
        public override string ToString() => $"Index:{Index} OldValue:{OldValue} NewValue:{NewValue}";
    }

    public readonly struct DictionaryAddEvent<TKey, TValue>
    {
        public TKey Key { get; }
        public TValue Value { get; }
        public DictionaryAddEvent(TKey key, TValue value) { Key = key; Value = value; }
        public override string ToString() => $"Key:{Key} Value:{Value}";
    }

    public readonly struct DictionaryRemoveEvent<TKey, TValue>
    {
        public TKey Key { get; }
        public TValue Value { get; }
        public DictionaryRemoveEvent(TKey key, TValue value) { Key = key; Value = value; }
        public override string ToString() => $"Key:{Key} Value:{Value}";
    }

    public readonly struct DictionaryReplaceEvent<TKey, TValue>
    {
        public TKey Key { get; }
        public TValue OldValue { get; }
        public TValue NewValue { get; }
        public DictionaryReplaceEvent(TKey key, TValue oldValue, TValue newValue) { Key = key; OldValue = oldValue; NewValue = newValue; }
        public override string ToString() => $"Key:{Key} OldValue:{OldValue} NewValue:{NewValue}";
    }

    /// <summary>One lazily made subject per kind of change; Dispose completes them all.</summary>
    internal sealed class Channels
    {
        private readonly Dictionary<int, object> subjects = new Dictionary<int, object>();
        private Action completeAll;
        private bool disposed;

        public IObservable<T> Get<T>(int kind)
        {
            if (disposed) return Observable.Empty<T>();
            if (subjects.TryGetValue(kind, out var s)) return (Rx.Subject<T>)s;
            var subject = new Rx.Subject<T>();
            subjects[kind] = subject;
            completeAll += subject.OnCompleted;
            return subject;
        }

        public void Raise<T>(int kind, T value)
        {
            if (!disposed && subjects.TryGetValue(kind, out var s)) ((Rx.Subject<T>)s).OnNext(value);
        }

        public void Dispose()
        {
            if (disposed) return;
            disposed = true;
            subjects.Clear();
            completeAll?.Invoke();
        }
    }

    [Serializable]
    public class ReactiveCollection<T> : Collection<T>, IDisposable
    {
        /// <summary>
        /// UniRx's ReactiveCollection also has Move, ObserveMove, ObserveReplace and ObserveReset;
        /// this stub lets callers observe only adds, removes and count changes.
        /// </summary>
        private const int AddKind = 0, RemoveKind = 1, ReplaceKind = 2, MoveKind = 3, ResetKind = 4, CountKind = 5;
        [NonSerialized] private Channels channels = new Channels();
        private Channels Ch => channels ??= new Channels();

        public ReactiveCollection() { }
        /// <summary>
        /// If the collection is null, the foreach here throws NullReferenceException; UniRx's
        /// constructor checks first and throws ArgumentNullException.
        /// </summary>
        public ReactiveCollection(IEnumerable<T> collection) { foreach (var item in collection) base.InsertItem(Count, item); }

        protected override void ClearItems()
        {
            int before = Count;
            base.ClearItems();
            Ch.Raise(ResetKind, Unit.Default);
            if (before > 0) Ch.Raise(CountKind, Count);
        }

        protected override void InsertItem(int index, T item)
        {
            base.InsertItem(index, item);
            Ch.Raise(AddKind, new CollectionAddEvent<T>(index, item));
            Ch.Raise(CountKind, Count);
        }

        protected override void RemoveItem(int index)
        {
            var old = this[index];
            base.RemoveItem(index);
            Ch.Raise(RemoveKind, new CollectionRemoveEvent<T>(index, old));
            Ch.Raise(CountKind, Count);
        }

        protected override void SetItem(int index, T item)
        {
            var old = this[index];
            base.SetItem(index, item);
            Ch.Raise(ReplaceKind, new CollectionReplaceEvent<T>(index, old, item));
        }

        public IObservable<CollectionAddEvent<T>> ObserveAdd() => Ch.Get<CollectionAddEvent<T>>(AddKind);
        public IObservable<CollectionRemoveEvent<T>> ObserveRemove() => Ch.Get<CollectionRemoveEvent<T>>(RemoveKind);

        public IObservable<int> ObserveCountChanged(bool notifyCurrentCount = false) =>
            notifyCurrentCount ? Ch.Get<int>(CountKind).StartWith(() => Count) : Ch.Get<int>(CountKind);

        public void Dispose() => Ch.Dispose();
    }

    [Serializable]
    public class ReactiveDictionary<TKey, TValue> : IDictionary<TKey, TValue>, IDisposable
    {
        /// <summary>
        /// UniRx's ReactiveDictionary also has ObserveReplace and ObserveReset; here only adds,
        /// removes and count changes can be observed.
        /// </summary>
        private const int AddKind = 0, RemoveKind = 1, ReplaceKind = 2, ResetKind = 4, CountKind = 5;
        private readonly Dictionary<TKey, TValue> inner;
        [NonSerialized] private Channels channels = new Channels();
        private Channels Ch => channels ??= new Channels();

        /// <summary>
        /// Only the empty constructor exists here; UniRx's ReactiveDictionary also has constructors
        /// that take a key comparer or an existing dictionary to wrap.
        /// </summary>
        public ReactiveDictionary() { inner = new Dictionary<TKey, TValue>(); }

        public TValue this[TKey key]
        {
            get => inner[key];
            set
            {
                if (inner.TryGetValue(key, out var old))
                {
                    inner[key] = value;
                    Ch.Raise(ReplaceKind, new DictionaryReplaceEvent<TKey, TValue>(key, old, value));
                }
                else
                {
                    inner[key] = value;
                    Ch.Raise(AddKind, new DictionaryAddEvent<TKey, TValue>(key, value));
                    Ch.Raise(CountKind, Count);
                }
            }
        }

        public int Count => inner.Count;
        public Dictionary<TKey, TValue>.KeyCollection Keys => inner.Keys;
        public Dictionary<TKey, TValue>.ValueCollection Values => inner.Values;
        ICollection<TKey> IDictionary<TKey, TValue>.Keys => inner.Keys;
        ICollection<TValue> IDictionary<TKey, TValue>.Values => inner.Values;
        bool ICollection<KeyValuePair<TKey, TValue>>.IsReadOnly => false;

        public void Add(TKey key, TValue value)
        {
            inner.Add(key, value);
            Ch.Raise(AddKind, new DictionaryAddEvent<TKey, TValue>(key, value));
            Ch.Raise(CountKind, Count);
        }

        public bool Remove(TKey key)
        {
            if (!inner.TryGetValue(key, out var old)) return false;
            inner.Remove(key);
            Ch.Raise(RemoveKind, new DictionaryRemoveEvent<TKey, TValue>(key, old));
            Ch.Raise(CountKind, Count);
            return true;
        }

        public void Clear()
        {
            int before = Count;
            inner.Clear();
            Ch.Raise(ResetKind, Unit.Default);
            if (before > 0) Ch.Raise(CountKind, Count);
        }

        public bool ContainsKey(TKey key) => inner.ContainsKey(key);
        public bool TryGetValue(TKey key, out TValue value) => inner.TryGetValue(key, out value);
        public Dictionary<TKey, TValue>.Enumerator GetEnumerator() => inner.GetEnumerator();
        IEnumerator<KeyValuePair<TKey, TValue>> IEnumerable<KeyValuePair<TKey, TValue>>.GetEnumerator() => inner.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => inner.GetEnumerator();
        void ICollection<KeyValuePair<TKey, TValue>>.Add(KeyValuePair<TKey, TValue> item) => Add(item.Key, item.Value);
        bool ICollection<KeyValuePair<TKey, TValue>>.Contains(KeyValuePair<TKey, TValue> item) => ((ICollection<KeyValuePair<TKey, TValue>>)inner).Contains(item);
        void ICollection<KeyValuePair<TKey, TValue>>.CopyTo(KeyValuePair<TKey, TValue>[] array, int index) => ((ICollection<KeyValuePair<TKey, TValue>>)inner).CopyTo(array, index);
        bool ICollection<KeyValuePair<TKey, TValue>>.Remove(KeyValuePair<TKey, TValue> item) =>
            ((ICollection<KeyValuePair<TKey, TValue>>)inner).Contains(item) && Remove(item.Key);

        public IObservable<DictionaryAddEvent<TKey, TValue>> ObserveAdd() => Ch.Get<DictionaryAddEvent<TKey, TValue>>(AddKind);
        public IObservable<DictionaryRemoveEvent<TKey, TValue>> ObserveRemove() => Ch.Get<DictionaryRemoveEvent<TKey, TValue>>(RemoveKind);
        public IObservable<int> ObserveCountChanged(bool notifyCurrentCount = false) =>
            notifyCurrentCount ? Ch.Get<int>(CountKind).StartWith(() => Count) : Ch.Get<int>(CountKind);

        public void Dispose() => Ch.Dispose();
    }

    public static class ReactiveCollectionExtensions
    {
        public static ReactiveCollection<T> ToReactiveCollection<T>(this IEnumerable<T> source) => new ReactiveCollection<T>(source);
    }
}
