// Stand-in for UniRx: Observable's factories and operators with UniRx's meaning (First is an operator, not a blocking
// call; time runs on the main-thread scheduler), handed on to System.Reactive.Linq.Observable; and the Subscribe overloads.
using System;
using System.Collections.Generic;
using System.Reactive.Concurrency;
using System.Runtime.ExceptionServices;
using RxO = System.Reactive.Linq.Observable;
using RxS = System.Reactive.Subjects;

namespace UniRx
{
    /// <summary>
    /// Gives the game UniRx's Observable surface over System.Reactive. Most operators pass straight
    /// to System.Reactive.Linq.Observable, using the immediate scheduler for constant-time work,
    /// the current-thread scheduler for ToObservable, and the frame scheduler (simulated time, run
    /// by the main loop) for anything timed. Operators whose UniRx behavior System.Reactive lacks
    /// are written by hand through Make, which wraps a subscribe function in Anonymous, and each
    /// keeps its state in closure locals per subscription. Connectable lets one type serve both
    /// libraries' connectable interfaces, so RefCount accepts either. The Subscribe overloads
    /// rethrow an unhandled error with its original stack through ExceptionDispatchInfo.
    /// </summary>
    public interface IConnectableObservable<T> : IObservable<T>
    {
        IDisposable Connect();
    }

    internal sealed class Connectable<T> : IConnectableObservable<T>, RxS.IConnectableObservable<T>
    {
        private readonly RxS.IConnectableObservable<T> inner;
        private readonly IConnectableObservable<T> outer;
        public Connectable(RxS.IConnectableObservable<T> inner) { this.inner = inner; }
        public Connectable(IConnectableObservable<T> outer) { this.outer = outer; }
        public IDisposable Connect() => inner != null ? inner.Connect() : outer.Connect();
        public IDisposable Subscribe(IObserver<T> observer) => inner != null ? inner.Subscribe(observer) : outer.Subscribe(observer);
    }

    /// <summary>An observable from its subscribe function that hands the observer on as it is, as UniRx's operators do: a
    /// subscriber's exception goes back to the emitter and the subscription stays (System.Reactive's Create would end it).</summary>
    internal sealed class Anonymous<T> : IObservable<T>
    {
        private readonly Func<IObserver<T>, IDisposable> subscribe;
        public Anonymous(Func<IObserver<T>, IDisposable> subscribe) { this.subscribe = subscribe; }
        public IDisposable Subscribe(IObserver<T> observer) => subscribe(observer);
    }

    public static partial class Observable
    {
        internal static IObservable<T> Make<T>(Func<IObserver<T>, IDisposable> subscribe) => new Anonymous<T>(subscribe);

        private static readonly IScheduler immediate = ImmediateScheduler.Instance;
        private static IScheduler Main => FrameScheduler.MainThread;

        // ---- factories ----------------------------------------------------------------------------------------

        public static IObservable<T> CreateSafe<T>(Func<IObserver<T>, IDisposable> subscribe) => RxO.Create(subscribe);
        public static IObservable<T> Empty<T>() => RxO.Empty<T>(immediate);
        public static IObservable<T> Return<T>(T value) => RxO.Return(value, immediate);
        public static IObservable<T> ToObservable<T>(this IEnumerable<T> source) => RxO.ToObservable(source, CurrentThreadScheduler.Instance);

        public static IObservable<Unit> FromEvent(Action<Action> addHandler, Action<Action> removeHandler) =>
            Make<Unit>(o =>
            {
                Action handler = () => o.OnNext(Unit.Default);
                addHandler(handler);
                return Disposable.Create(() => removeHandler(handler));
            });

        public static IObservable<T> FromEvent<T>(Action<Action<T>> addHandler, Action<Action<T>> removeHandler) =>
            Make<T>(o =>
            {
                Action<T> handler = o.OnNext;
                addHandler(handler);
                return Disposable.Create(() => removeHandler(handler));
            });

        /// <summary>Runs the function on the main loop (after the next Update), once, whether or not anyone subscribes.</summary>
        public static IObservable<T> Start<T>(Func<T> function) => RxO.Start(function, Main);
        /// <summary>
        /// UniRx's Start without a scheduler runs on its default async-conversion scheduler, which
        /// is the thread pool outside WebGL; this stub runs the action on the main loop instead,
        /// after the next Update.
        /// </summary>
        public static IObservable<Unit> Start(Action action) => RxO.Start(() => { action(); return Unit.Default; }, Main);
        public static IObservable<Unit> Start(Action action, Scheduler.MainThreadScheduler scheduler) => RxO.Start(() => { action(); return Unit.Default; }, scheduler.Rx);

        // ---- combining ----------------------------------------------------------------------------------------

        public static IObservable<T> Merge<T>(this IObservable<T> first, params IObservable<T>[] seconds) => RxO.Merge(Prepend(first, seconds), immediate);
        public static IObservable<T> Merge<T>(this IEnumerable<IObservable<T>> sources) => RxO.Merge(sources, immediate);
        public static IObservable<T> Switch<T>(this IObservable<IObservable<T>> sources) => RxO.Switch(sources);

        private static IObservable<T>[] Prepend<T>(IObservable<T> first, IObservable<T>[] rest)
        {
            var all = new IObservable<T>[rest.Length + 1];
            all[0] = first;
            rest.CopyTo(all, 1);
            return all;
        }

        public static IObservable<R> CombineLatest<T1, T2, R>(this IObservable<T1> s1, IObservable<T2> s2, Func<T1, T2, R> selector) => RxO.CombineLatest(s1, s2, selector);
        public static IObservable<R> CombineLatest<T1, T2, T3, R>(this IObservable<T1> s1, IObservable<T2> s2, IObservable<T3> s3, Func<T1, T2, T3, R> selector) => RxO.CombineLatest(s1, s2, s3, selector);
        public static IObservable<R> CombineLatest<T1, T2, T3, T4, R>(this IObservable<T1> s1, IObservable<T2> s2, IObservable<T3> s3, IObservable<T4> s4, Func<T1, T2, T3, T4, R> selector) => RxO.CombineLatest(s1, s2, s3, s4, selector);

        public static IObservable<R> Zip<T1, T2, R>(this IObservable<T1> s1, IObservable<T2> s2, Func<T1, T2, R> selector) => RxO.Zip(s1, s2, selector);
        public static IObservable<R> WithLatestFrom<T1, T2, R>(this IObservable<T1> source, IObservable<T2> other, Func<T1, T2, R> selector) => RxO.WithLatestFrom(source, other, selector);

        /// <summary>Emits when each side has given a new value since the last emission, from the latest of each.</summary>
        public static IObservable<R> ZipLatest<T1, T2, R>(this IObservable<T1> left, IObservable<T2> right, Func<T1, T2, R> selector) =>
            Make<R>(o =>
            {
                T1 l = default; T2 r = default;
                bool hasL = false, hasR = false, doneL = false, doneR = false;
                void Emit()
                {
                    if (!hasL || !hasR) { if ((doneL && !hasL) || (doneR && !hasR)) o.OnCompleted(); return; }
                    hasL = hasR = false;
                    R result;
                    try { result = selector(l, r); }
                    catch (Exception e) { o.OnError(e); return; }
                    o.OnNext(result);
                    if (doneL || doneR) o.OnCompleted();
                }
                return new CompositeDisposable(
                    left.SubscribeSafe(System.Reactive.Observer.Create<T1>(x => { l = x; hasL = true; Emit(); }, o.OnError, () => { doneL = true; if (!hasL) o.OnCompleted(); })),
                    right.SubscribeSafe(System.Reactive.Observer.Create<T2>(x => { r = x; hasR = true; Emit(); }, o.OnError, () => { doneR = true; if (!hasR) o.OnCompleted(); })));
            });

        // ---- filtering and projection -------------------------------------------------------------------------

        public static IObservable<T> Where<T>(this IObservable<T> source, Func<T, bool> predicate) => RxO.Where(source, predicate);
        public static IObservable<R> Select<T, R>(this IObservable<T> source, Func<T, R> selector) => RxO.Select(source, selector);
        public static IObservable<R> SelectMany<T, R>(this IObservable<T> source, Func<T, IObservable<R>> selector) => RxO.SelectMany(source, selector);
        public static IObservable<R> SelectMany<T, R>(this IObservable<T> source, IObservable<R> other) => RxO.SelectMany(source, other);
        public static IObservable<T> AsObservable<T>(this IObservable<T> source) => RxO.AsObservable(source);

        public static IObservable<T> First<T>(this IObservable<T> source) => RxO.FirstAsync(source);
        public static IObservable<T> FirstOrDefault<T>(this IObservable<T> source) => RxO.FirstOrDefaultAsync(source);

        public static IObservable<T> Skip<T>(this IObservable<T> source, int count) => RxO.Skip(source, count);
        public static IObservable<T> Take<T>(this IObservable<T> source, int count) => RxO.Take(source, count, immediate);
        public static IObservable<T> Take<T>(this IObservable<T> source, TimeSpan duration) => RxO.Take(source, duration, Main);
        public static IObservable<T> TakeWhile<T>(this IObservable<T> source, Func<T, bool> predicate) => RxO.TakeWhile(source, predicate);
        public static IObservable<T> TakeUntil<T, TOther>(this IObservable<T> source, IObservable<TOther> other) => RxO.TakeUntil(source, other);
        public static IObservable<T> DistinctUntilChanged<T>(this IObservable<T> source) => RxO.DistinctUntilChanged(source);

        public static IObservable<T> Scan<T>(this IObservable<T> source, Func<T, T, T> accumulator) => RxO.Scan(source, accumulator);
        public static IObservable<A> Scan<T, A>(this IObservable<T> source, A seed, Func<A, T, A> accumulator) => RxO.Scan(source, seed, accumulator);
        public static IObservable<IList<T>> Buffer<T>(this IObservable<T> source, TimeSpan timeSpan) => RxO.Buffer(source, timeSpan, Main);

        /// <summary>Each value with the one before it, from the second value on.</summary>
        public static IObservable<Pair<T>> Pairwise<T>(this IObservable<T> source) =>
            Make<Pair<T>>(o =>
            {
                T previous = default;
                bool has = false;
                return source.SubscribeSafe(System.Reactive.Observer.Create<T>(x =>
                {
                    if (has) o.OnNext(new Pair<T>(previous, x));
                    previous = x;
                    has = true;
                }, o.OnError, o.OnCompleted));
            });

        public static IObservable<R> Pairwise<T, R>(this IObservable<T> source, Func<T, T, R> selector) =>
            RxO.Select(Pairwise(source), p => selector(p.Previous, p.Current));

        // ---- side effects and lifetime ------------------------------------------------------------------------

        public static IObservable<T> Do<T>(this IObservable<T> source, Action<T> onNext) => RxO.Do(source, onNext);
        public static IObservable<T> DoOnCompleted<T>(this IObservable<T> source, Action onCompleted) => RxO.Do(source, _ => { }, onCompleted);

        /// <summary>Calls the action when the subscription is disposed before the source completed or failed.</summary>
        public static IObservable<T> DoOnCancel<T>(this IObservable<T> source, Action onCancel) =>
            Make<T>(o =>
            {
                bool ended = false;
                var subscription = source.SubscribeSafe(System.Reactive.Observer.Create<T>(o.OnNext,
                    e => { ended = true; o.OnError(e); }, () => { ended = true; o.OnCompleted(); }));
                return Disposable.Create(() =>
                {
                    subscription.Dispose();
                    if (!ended) { ended = true; onCancel(); }
                });
            });

        public static IObservable<T> StartWith<T>(this IObservable<T> source, T value) => RxO.StartWith(source, immediate, value);
        public static IObservable<T> StartWith<T>(this IObservable<T> source, params T[] values) => RxO.StartWith(source, immediate, values);
        public static IObservable<T> StartWith<T>(this IObservable<T> source, Func<T> valueFactory) =>
            RxO.Defer(() => RxO.StartWith(source, immediate, valueFactory()));

        /// <summary>Repeats the source, but stops when a round completes without a value (so it can't spin forever).</summary>
        public static IObservable<T> RepeatSafe<T>(this IObservable<T> source) => RxO.Defer(() => RxO.Concat(Rounds(source)));

        private static IEnumerable<IObservable<T>> Rounds<T>(IObservable<T> source)
        {
            for (bool gotValue = true; gotValue;)
            {
                gotValue = false;
                yield return RxO.Do(source, _ => gotValue = true);
            }
        }

        public static IObservable<T> Share<T>(this IObservable<T> source) => RxO.RefCount(RxO.Publish(source));
        public static IConnectableObservable<T> Publish<T>(this IObservable<T> source) => new Connectable<T>(RxO.Publish(source));
        public static IConnectableObservable<T> Replay<T>(this IObservable<T> source, int bufferSize) => new Connectable<T>(RxO.Multicast(source, new RxS.ReplaySubject<T>(bufferSize)));
        public static IObservable<T> RefCount<T>(this IConnectableObservable<T> source) =>
            RxO.RefCount(source as RxS.IConnectableObservable<T> ?? new Connectable<T>(source));

        // ---- time, on the main-thread scheduler (simulated time) ----------------------------------------------

        public static IObservable<long> Timer(TimeSpan dueTime) => RxO.Timer(dueTime, Main);
        public static IObservable<long> Timer(TimeSpan dueTime, TimeSpan period) => RxO.Timer(dueTime, period, Main);
        public static IObservable<long> Interval(TimeSpan period) => RxO.Interval(period, Main);
        public static IObservable<T> Delay<T>(this IObservable<T> source, TimeSpan dueTime) => RxO.Delay(source, dueTime, Main);
        public static IObservable<T> Throttle<T>(this IObservable<T> source, TimeSpan dueTime) => RxO.Throttle(source, dueTime, Main);
        /// <summary>Each value (and the end) is delivered on the main loop after the next Update, each on its own as UniRx posts
        /// them: one whose subscriber throws is reported, and the later ones still come.</summary>
        public static IObservable<T> ObserveOnMainThread<T>(this IObservable<T> source) =>
            Make<T>(o =>
            {
                var pending = new CompositeDisposable();
                void Post(Action action)
                {
                    IDisposable item = null;
                    item = MainLoop.At(FrameScheduler.Seconds, () => { pending.Remove(item); action(); });
                    pending.Add(item);
                }
                pending.Add(source.SubscribeSafe(System.Reactive.Observer.Create<T>(
                    x => Post(() => o.OnNext(x)), e => Post(() => o.OnError(e)), () => Post(o.OnCompleted))));
                return pending;
            });

        /// <summary>Lets the first value through, then none until the time has passed.</summary>
        public static IObservable<T> ThrottleFirst<T>(this IObservable<T> source, TimeSpan dueTime) =>
            Make<T>(o =>
            {
                bool open = true;
                var gate = new SerialDisposable();
                var subscription = source.SubscribeSafe(System.Reactive.Observer.Create<T>(x =>
                {
                    if (!open) return;
                    open = false;
                    gate.Disposable = Main.Schedule(dueTime, () => open = true);
                    o.OnNext(x);
                }, o.OnError, o.OnCompleted));
                return new CompositeDisposable(subscription, gate);
            });
    }

    /// <summary>As UniRx's Subscribe: an exception of onNext (or an error with no onError) goes back to whoever emitted, or to
    /// the caller of Subscribe when it is emitted at once, and the subscription stays; System.Reactive's Subscribe would end it
    /// (and swallow one thrown while subscribing to a source of UniRx's).</summary>
    public static class ObservableExtensions
    {
        public static IDisposable Subscribe<T>(this IObservable<T> source) => Subscribe(source, _ => { }, () => { });
        public static IDisposable Subscribe<T>(this IObservable<T> source, Action<T> onNext) => Subscribe(source, onNext, () => { });
        /// <summary>
        /// UniRx also has Subscribe overloads that take an onError action; this stub has none, so
        /// through these overloads an error is always rethrown to the emitter or to the caller of
        /// Subscribe.
        /// </summary>
        public static IDisposable Subscribe<T>(this IObservable<T> source, Action<T> onNext, Action onCompleted) =>
            source.SubscribeSafe(System.Reactive.Observer.Create(onNext, e => ExceptionDispatchInfo.Capture(e).Throw(), onCompleted));
    }
}
