// Stand-in for UniRx: the frame-based factories and operators (EveryUpdate, TimerFrame, DelayFrame, ObserveEveryValueChanged,
// ...), counted in passes of the engine stand-in's frame phases. As UniRx's micro coroutines, a pass that begins after the
// subscription is the first; EveryUpdate gives its first value (0) on the second, TimerFrame(n) fires on pass n + 1.
using System;
using System.Collections.Generic;

namespace UniRx
{
    public static partial class Observable
    {
        /// <summary>Runs step once a pass of the phase, from the next pass on, while it returns true.</summary>
        private static IObservable<T> Passes<T>(FrameCountType phase, Func<IObserver<T>, Func<bool>> start) =>
            Make<T>(o =>
            {
                var step = start(o);
                IDisposable tick = null;
                bool done = false;
                tick = MainLoop.Every(phase, () => { if (!done && !step()) { done = true; tick?.Dispose(); } });
                return tick;
            });

        private static IObservable<long> Every(FrameCountType phase) =>
            Passes<long>(phase, o => { long count = -1; return () => { if (count >= 0) o.OnNext(count); count++; return true; }; });

        public static IObservable<long> EveryUpdate() => Every(FrameCountType.Update);
        public static IObservable<long> EveryFixedUpdate() => Every(FrameCountType.FixedUpdate);
        public static IObservable<long> EveryEndOfFrame() => Every(FrameCountType.EndOfFrame);

        /// <summary>0 after the given number of frames (counting from the next pass), then every period frames if one is given.</summary>
        public static IObservable<long> TimerFrame(int dueTimeFrameCount, FrameCountType frameCountType = FrameCountType.Update) =>
            Passes<long>(frameCountType, o =>
            {
                int pass = 0, due = Math.Max(0, dueTimeFrameCount);
                return () =>
                {
                    if (pass++ < due) return true;
                    o.OnNext(0);
                    o.OnCompleted();
                    return false;
                };
            });

        public static IObservable<long> TimerFrame(int dueTimeFrameCount, int periodFrameCount, FrameCountType frameCountType = FrameCountType.Update) =>
            Passes<long>(frameCountType, o =>
            {
                int wait = Math.Max(0, dueTimeFrameCount), period = Math.Max(1, periodFrameCount);
                long count = 0;
                return () =>
                {
                    if (wait-- > 0) return true;
                    o.OnNext(count++);
                    wait = period - 1;
                    return true;
                };
            });

        public static IObservable<long> IntervalFrame(int intervalFrameCount, FrameCountType frameCountType = FrameCountType.Update) =>
            TimerFrame(intervalFrameCount, intervalFrameCount, frameCountType);

        /// <summary>Each value (and the completion) passed on the given number of frames later; an error at once.</summary>
        public static IObservable<T> DelayFrame<T>(this IObservable<T> source, int frameCount, FrameCountType frameCountType = FrameCountType.Update) =>
            Make<T>(o =>
            {
                var pending = new CompositeDisposable();
                var phase = frameCountType;
                void Later(Action action)
                {
                    int wait = Math.Max(0, frameCount);
                    IDisposable tick = null;
                    tick = MainLoop.Every(phase, () =>
                    {
                        if (wait-- > 0) return;
                        pending.Remove(tick);
                        action();
                    });
                    pending.Add(tick);
                }
                var subscription = source.SubscribeSafe(System.Reactive.Observer.Create<T>(
                    x => Later(() => o.OnNext(x)), e => { pending.Clear(); o.OnError(e); }, () => Later(o.OnCompleted)));
                pending.Add(subscription);
                return pending;
            });

        /// <summary>The selected value now, then on each pass of the phase when it has changed; completes when a Unity
        /// object source is destroyed.</summary>
        public static IObservable<TProperty> ObserveEveryValueChanged<TSource, TProperty>(this TSource source, Func<TSource, TProperty> propertySelector,
            FrameCountType frameCountType = FrameCountType.Update, bool fastDestroyCheck = false) where TSource : class
        {
            if (source == null) return Empty<TProperty>();
            var unityObject = source as UnityEngine.Object;
            bool isUnity = !ReferenceEquals(unityObject, null);
            if (isUnity && unityObject == null) return Empty<TProperty>();
            var comparer = EqualityComparer<TProperty>.Default;
            return Passes<TProperty>(frameCountType, o =>
            {
                var previous = propertySelector(source);
                o.OnNext(previous);
                return () =>
                {
                    if (isUnity && unityObject == null) { o.OnCompleted(); return false; }
                    var current = propertySelector(source);
                    if (!comparer.Equals(current, previous)) { previous = current; o.OnNext(current); }
                    return true;
                };
            });
        }
    }
}
