// Stand-in for UniRx: its main-thread loop (MainThreadDispatcher, the MainThread scheduler), driven by the engine
// stand-in's frame hooks and simulated time. Nothing runs on another thread or the wall clock; Engine.Reset drops it all.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reactive.Concurrency;
using StandIn;
using UnityEngine;

namespace UniRx
{
    /// <summary>Which phase of the frame a frame-based operator counts.</summary>
    public enum FrameCountType { Update, FixedUpdate, EndOfFrame }

    internal static class MainLoop
    {
        internal enum Phase { FixedUpdate, Update, EndOfFrame }

        private sealed class Tick : IDisposable
        {
            public Action Action;
            public bool Dead;
            public void Dispose() => Dead = true;
        }

        private sealed class Timed : IDisposable
        {
            public FrameScheduler Scheduler;
            public double Due;
            public Action Action;
            public bool Dead;
            public void Dispose() => Dead = true;
        }

        private static readonly List<Tick>[] ticks = { new List<Tick>(), new List<Tick>(), new List<Tick>() };
        private static readonly List<Timed> timed = new List<Timed>();

        static MainLoop()
        {
            Engine.FixedUpdated += () => Run(Phase.FixedUpdate);
            Engine.Updated += () => { RunTimed(); Run(Phase.Update); };
            Engine.EndOfFrame += () => Run(Phase.EndOfFrame);
            Engine.Resetting += () =>
            {
                foreach (var list in ticks) { foreach (var t in list) t.Dead = true; list.Clear(); }
                foreach (var t in timed) t.Dead = true;
                timed.Clear();
            };
        }

        internal static Phase Of(FrameCountType type) =>
            type == FrameCountType.FixedUpdate ? Phase.FixedUpdate : type == FrameCountType.EndOfFrame ? Phase.EndOfFrame : Phase.Update;

        /// <summary>Calls the action at each pass of the phase from the next one on, until disposed.</summary>
        internal static IDisposable Every(Phase phase, Action action)
        {
            var t = new Tick { Action = action };
            ticks[(int)phase].Add(t);
            return t;
        }

        internal static IDisposable At(FrameScheduler scheduler, double due, Action action)
        {
            var t = new Timed { Scheduler = scheduler, Due = due, Action = action };
            timed.Add(t);
            return t;
        }

        private static void Run(Phase phase)
        {
            var list = ticks[(int)phase];
            int n = list.Count;
            for (int i = 0; i < n && i < list.Count; i++)
            {
                var t = list[i];
                if (t.Dead) continue;
                try { t.Action(); }
                catch (Exception e) { t.Dead = true; Engine.Report(e); }
            }
            list.RemoveAll(t => t.Dead);
        }

        private static void RunTimed()
        {
            // Items due now run in the order of their due time; those scheduled meanwhile wait for the next frame.
            var batch = timed.FindAll(t => !t.Dead && t.Due <= t.Scheduler.Seconds + 1e-6);
            batch.Sort((a, b) => a.Due.CompareTo(b.Due));
            foreach (var t in batch)
            {
                if (t.Dead) continue;
                t.Dead = true;
                try { t.Action(); }
                catch (Exception e) { Engine.Report(e); }
            }
            timed.RemoveAll(t => t.Dead);
        }
    }

    /// <summary>UniRx's MainThread scheduler for System.Reactive: its clock is the simulated time (scaled, or unscaled when
    /// it ignores the time scale); work runs after the frame's Update, the earliest on the next pass.</summary>
    internal sealed class FrameScheduler : IScheduler
    {
        private static readonly DateTimeOffset epoch = new DateTimeOffset(2000, 1, 1, 0, 0, 0, TimeSpan.Zero);
        public static readonly FrameScheduler MainThread = new FrameScheduler(false);
        public static readonly FrameScheduler IgnoreTimeScale = new FrameScheduler(true);
        private readonly bool unscaled;

        private FrameScheduler(bool unscaled) { this.unscaled = unscaled; }

        public double Seconds => unscaled ? Time.unscaledTimeValue : Time.scaledTime;
        public DateTimeOffset Now => epoch.AddTicks((long)Math.Round(Seconds * TimeSpan.TicksPerSecond));

        public IDisposable Schedule<TState>(TState state, Func<IScheduler, TState, IDisposable> action) =>
            Schedule(state, TimeSpan.Zero, action);

        public IDisposable Schedule<TState>(TState state, DateTimeOffset dueTime, Func<IScheduler, TState, IDisposable> action) =>
            Schedule(state, dueTime - Now, action);

        public IDisposable Schedule<TState>(TState state, TimeSpan dueTime, Func<IScheduler, TState, IDisposable> action)
        {
            var inner = new SerialDisposable();
            var item = MainLoop.At(this, Seconds + Math.Max(0, dueTime.TotalSeconds), () => inner.Disposable = action(this, state));
            return new CompositeDisposable(item, inner);
        }
    }

    /// <summary>UniRx's MainThreadDispatcher: a hidden object that lives across scenes and runs coroutines for plain classes.</summary>
    public sealed class MainThreadDispatcher : MonoBehaviour
    {
        private static MainThreadDispatcher instance;

        public static MainThreadDispatcher Instance
        {
            get
            {
                if (!instance)
                {
                    var go = new GameObject("MainThreadDispatcher");
                    DontDestroyOnLoad(go);
                    instance = go.AddComponent<MainThreadDispatcher>();
                }
                return instance;
            }
        }

        public static new Coroutine StartCoroutine(IEnumerator routine) => ((MonoBehaviour)Instance).StartCoroutine(routine);
    }
}
