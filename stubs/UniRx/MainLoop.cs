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
        private sealed class Tick : IDisposable
        {
            public Action Action;
            public bool Dead;
            public void Dispose() => Dead = true;
        }

        private sealed class Timed : IDisposable
        {
            public double Due;
            public Action Action;
            public bool Dead;
            public void Dispose() => Dead = true;
        }

        private static readonly List<Tick>[] ticks = { new List<Tick>(), new List<Tick>(), new List<Tick>() };
        private static readonly List<Timed> timed = new List<Timed>();

        static MainLoop()
        {
            Engine.FixedUpdated += () => Run(FrameCountType.FixedUpdate);
            Engine.Updated += () => { RunTimed(); Run(FrameCountType.Update); };
            Engine.EndOfFrame += () => Run(FrameCountType.EndOfFrame);
            Engine.Resetting += () =>
            {
                foreach (var list in ticks) { foreach (var t in list) t.Dead = true; list.Clear(); }
                foreach (var t in timed) t.Dead = true;
                timed.Clear();
            };
        }

        /// <summary>Calls the action at each pass of the phase from the next one on, until disposed.</summary>
        internal static IDisposable Every(FrameCountType phase, Action action)
        {
            var t = new Tick { Action = action };
            ticks[(int)phase].Add(t);
            return t;
        }

        internal static IDisposable At(double due, Action action)
        {
            var t = new Timed { Due = due, Action = action };
            timed.Add(t);
            return t;
        }

        private static void Run(FrameCountType phase)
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
            var batch = timed.FindAll(t => !t.Dead && t.Due <= FrameScheduler.Seconds + 1e-6);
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

    /// <summary>UniRx's schedulers as the game names them: only the main thread's, whose work runs on the main loop.</summary>
    public static class Scheduler
    {
        public static readonly MainThreadScheduler MainThread = new MainThreadScheduler();

        public sealed class MainThreadScheduler
        {
            internal IScheduler Rx => FrameScheduler.MainThread;
        }
    }

    /// <summary>UniRx's MainThread scheduler for System.Reactive: its clock is the simulated (scaled) time; work runs after
    /// the frame's Update, once it is due.</summary>
    internal sealed class FrameScheduler : IScheduler
    {
        private static readonly DateTimeOffset epoch = new DateTimeOffset(2000, 1, 1, 0, 0, 0, TimeSpan.Zero);
        public static readonly FrameScheduler MainThread = new FrameScheduler();

        public static double Seconds => Time.scaledTime;
        /// <summary>
        /// Now is the simulated scaled time counted from a fixed epoch, unlike UniRx, whose
        /// MainThread scheduler reports the wall clock.
        /// </summary>
        public DateTimeOffset Now => epoch.AddTicks((long)Math.Round(Seconds * TimeSpan.TicksPerSecond));

        public IDisposable Schedule<TState>(TState state, Func<IScheduler, TState, IDisposable> action) =>
            Schedule(state, TimeSpan.Zero, action);

        public IDisposable Schedule<TState>(TState state, DateTimeOffset dueTime, Func<IScheduler, TState, IDisposable> action) =>
            Schedule(state, dueTime - Now, action);

        public IDisposable Schedule<TState>(TState state, TimeSpan dueTime, Func<IScheduler, TState, IDisposable> action)
        {
            var inner = new SerialDisposable();
            var item = MainLoop.At(Seconds + Math.Max(0, dueTime.TotalSeconds), () => inner.Disposable = action(this, state));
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
