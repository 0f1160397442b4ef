// Stand-in for DOTween: Tween (the timeline every tween shares: delay, loops, direction, callbacks, completion and kill),
// Tweener (a tween that moves one value) and Sequence (a timeline of nested tweens and callbacks).
using System;
using System.Collections.Generic;
using System.Linq;
using StandIn;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();
    public delegate void TweenCallback<in T>(T value);

    public abstract class Tween
    {
        /// <summary>How a move fires callbacks: a frame's update all of them; a Goto (Complete) no step or sequence callbacks; a rewind none.</summary>
        internal enum Mode { Update, Goto, Silent }

        public object id, target;
        public float timeScale = 1f;
        public bool isBackwards, isRelative;
        public bool active { get; private set; } = true;

        /// <summary>
        /// Only these six callbacks exist in this stub, so DOTween's OnPause, OnRewind and
        /// OnWaypointChange callbacks can be neither set nor fired.
        /// </summary>
        internal TweenCallback onStart, onPlay, onUpdate, onStepComplete, onComplete, onKill;
        internal float duration, delay, elapsedDelay, overshoot = 1.70158f;
        internal int loops = 1;
        internal LoopType loopType;
        internal Ease ease;
        internal UpdateType updateType;
        internal bool independent, autoKill = true, isPlaying = true, isComplete, delayComplete = true, startupDone, playedOnce;
        internal double full;       // the playhead on the whole timeline, loops included, delay excluded
        internal Sequence parent;
        internal GameObject link;
        internal readonly int createdFrame = Time.frameCount;

        internal Tween(float duration, Ease ease)
        {
            this.duration = duration;
            this.ease = ease;
            TweenManager.tweens.Add(this);
        }

        internal int Loops => duration <= 0f ? 1 : loops;
        internal double FullDuration => Loops < 0 ? double.PositiveInfinity : (double)duration * Loops;

        /// <summary>Takes the values the tween starts from; called once, when the tween first moves.</summary>
        internal virtual void Startup() { }
        /// <summary>Shows one pass over loop <paramref name="loop"/>, from one fraction of it to another.</summary>
        internal abstract void Render(int loop, double from, double to, Mode mode, bool forward);

        internal static void Fire(TweenCallback callback)
        {
            if (callback == null) return;
            try { callback(); }
            catch (Exception e) { Engine.Report(e); }
        }

        /// <summary>One frame of a root tween: the delay first, then the playhead moves by the frame's time.</summary>
        internal void Tick(float delta)
        {
            if (!delayComplete)
            {
                elapsedDelay += delta;
                if (elapsedDelay < delay) return;
                delta = elapsedDelay - delay;
                delayComplete = true;
            }
            if (!playedOnce)
            {
                playedOnce = true;
                if (!startupDone) { startupDone = true; Startup(); }
                Fire(onStart);
                if (active) Fire(onPlay);
                if (!active || !isPlaying) return;
            }
            Goto(isBackwards ? full - delta : full + delta, Mode.Update, !isBackwards);
        }

        /// <summary>Moves the playhead, showing each loop it passes, then fires OnUpdate, OnStepComplete and OnComplete.</summary>
        internal void Goto(double to, Mode mode, bool forward)
        {
            if (!startupDone) { startupDone = true; Startup(); }
            if (parent != null && !playedOnce && mode == Mode.Update)
            {
                playedOnce = true;
                Fire(onStart);
                Fire(onPlay);
            }
            bool wasComplete = isComplete;
            int steps = 0;
            if (duration <= 0f)
            {
                if (forward && wasComplete) { if (parent == null) isPlaying = false; return; }
                Render(0, forward ? 0 : 1, forward ? 1 : 0, mode, forward);
                isComplete = forward;
                steps = forward ? 1 : 0;
            }
            else
            {
                double end = FullDuration, pos = full;
                int last = Loops < 0 ? int.MaxValue : Loops - 1;
                to = to < 0 ? 0 : to > end - 1e-6 ? end : to;      // float steps that add up to the end reach it
                if (wasComplete && to >= end) { if (parent == null) isPlaying = false; return; }
                if (to >= pos)
                    while (true)
                    {
                        int l = (int)Math.Min(Math.Floor(pos / duration), last);
                        double s = (double)l * duration;
                        if (to < s + duration || l == last)
                        {
                            Render(l, (pos - s) / duration, (to - s) / duration, mode, true);
                            if (to >= s + duration) steps++;
                            break;
                        }
                        Render(l, (pos - s) / duration, 1, mode, true);
                        steps++;
                        pos = s + duration;
                        if (!active) return;
                    }
                else
                    while (true)
                    {
                        int l = (int)Math.Min(Math.Max(Math.Ceiling(pos / duration) - 1, 0), last);
                        double s = (double)l * duration;
                        if (to >= s || l == 0)
                        {
                            Render(l, (pos - s) / duration, (to - s) / duration, mode, false);
                            break;
                        }
                        Render(l, (pos - s) / duration, 0, mode, false);
                        pos = s;
                        if (!active) return;
                    }
                full = to;
                isComplete = Loops > 0 && to >= end;
            }
            if (!active || mode == Mode.Silent) return;
            Fire(onUpdate);
            if (mode == Mode.Update)
                for (int i = 0; i < steps && active; i++) Fire(onStepComplete);
            if (active && isComplete && !wasComplete) Fire(onComplete);
            if (!active || parent != null) return;
            if (isComplete) { isPlaying = false; if (autoKill) Kill(false); }
            else if (isBackwards && full <= 0) isPlaying = false;
        }

        internal void Kill(bool complete)
        {
            if (!active) return;
            if (complete) Complete(false);
            if (active) Despawn();
        }

        /// <summary>Takes the tween and its nested tweens out for good; OnKill fires unless the engine is being reset.</summary>
        internal void Despawn(bool fire = true)
        {
            active = false;
            isPlaying = false;
            TweenManager.tweens.Remove(this);
            if (fire) Fire(onKill);
            if (this is Sequence s) s.DespawnNested(fire);
        }

        internal void Complete(bool withCallbacks)
        {
            if (!active || parent != null || Loops < 0) return;
            delayComplete = playedOnce = true;
            Goto(FullDuration, withCallbacks ? Mode.Update : Mode.Goto, true);
        }

        internal void Play()
        {
            // Unlike DOTween, a tween that already completed and is still alive (autoKill off) is
            // set playing here too; DOTween's Play leaves such a tween paused.
            if (!active || parent != null || isPlaying) return;
            isPlaying = true;
            if (playedOnce && delayComplete) Fire(onPlay);
        }
    }

    public abstract class Tweener : Tween
    {
        internal Tweener(float duration) : base(duration, Ease.OutQuad) { }

        /// <summary>Sets a new end value (and duration if positive) and rewinds without pausing; nothing for nested tweens.</summary>
        public abstract Tweener ChangeEndValue(object newEndValue, float newDuration = -1f, bool snapStartValue = false);

        internal override void Render(int loop, double from, double to, Mode mode, bool forward)
        {
            // In this stub a destroyed Unity target is only skipped, and the tween keeps running
            // to its end with its callbacks; DOTween's safe mode kills a tween whose target was
            // destroyed instead.
            if (target is UnityEngine.Object o && o == null) return;     // safe mode: a destroyed target is left alone
            double t = loopType == LoopType.Yoyo && (loop & 1) == 1 ? 1 - to : to;
            Apply(Eases.Evaluate(ease, (float)t, overshoot), loopType == LoopType.Incremental ? loop : 0);
        }

        /// <summary>Sets the value at eased time <paramref name="e"/> of the given loop (Incremental loops add a whole change per loop).</summary>
        internal abstract void Apply(float e, int loop);
    }

    public sealed class Sequence : Tween
    {
        private sealed class Item
        {
            public Tween Tween;
            public TweenCallback Callback;
            public float Start, End;
        }

        private readonly List<Item> items = new List<Item>();
        private float lastInsert;

        internal Sequence() : base(0f, Ease.Linear) { }

        internal Sequence Add(float at, Tween t, bool prepend)
        {
            if (startupDone || t == null || !t.active || t.parent != null || t == this) return this;
            TweenManager.tweens.Remove(t);
            t.parent = this;
            if (t.loops < 0) t.loops = 1;                   // no endless loops inside a sequence
            float length = t.delay + (float)t.FullDuration;
            t.delay = 0f;
            t.delayComplete = true;
            if (prepend) { Shift(length); at = 0f; }
            var item = new Item { Tween = t, Start = at + (length - (float)t.FullDuration), End = at + length };
            if (prepend) items.Insert(0, item); else items.Add(item);
            lastInsert = at;
            duration = Math.Max(duration, item.End);
            return this;
        }

        internal Sequence AddCallback(float at, TweenCallback callback, bool prepend)
        {
            if (startupDone || callback == null) return this;
            var item = new Item { Callback = callback, Start = at, End = at };
            if (prepend) items.Insert(0, item); else items.Add(item);
            duration = Math.Max(duration, at);
            return this;
        }

        internal Sequence Shift(float by)
        {
            if (startupDone) return this;
            foreach (var i in items) { i.Start += by; i.End += by; }
            duration += by;
            lastInsert += by;
            return this;
        }

        internal float LastInsert => lastInsert;

        internal void DespawnNested(bool fire)
        {
            foreach (var i in items)
                if (i.Tween != null && i.Tween.active) i.Tween.Despawn(fire);
        }

        internal override void Startup()
        {
            var sorted = items.OrderBy(i => i.Start).ToList();
            items.Clear();
            items.AddRange(sorted);
        }

        internal override void Render(int loop, double from, double to, Mode mode, bool forward)
        {
            bool yoyo = loopType == LoopType.Yoyo && (loop & 1) == 1;
            if (loop > 0 && forward && from == 0 && loopType == LoopType.Restart) Move(duration, 0f, Mode.Silent, false);
            Move(At(yoyo ? 1 - from : from), At(yoyo ? 1 - to : to), mode, forward != yoyo);
        }

        private float At(double fraction) =>
            Mathf.Clamp(Eases.Evaluate(ease, (float)fraction, overshoot) * duration, 0f, duration);

        /// <summary>Moves the nested tweens from time a to time b of this sequence; callbacks between them fire on an update.</summary>
        private void Move(float a, float b, Mode mode, bool forward)
        {
            if (forward)
                for (int i = 0; i < items.Count && active; i++)
                {
                    var it = items[i];
                    if (it.End < a || it.Start > b) continue;
                    Touch(it, b, mode, forward, it.Start > a || a == 0f && (b > 0f || duration <= 0f));
                }
            else
                for (int i = items.Count - 1; i >= 0 && active; i--)
                {
                    var it = items[i];
                    if (it.Start > a || it.End < b) continue;
                    Touch(it, b, mode, forward, it.Start < a);
                }
        }

        private static void Touch(Item it, float b, Mode mode, bool forward, bool crossed)
        {
            if (it.Tween == null) { if (crossed && mode == Mode.Update) Fire(it.Callback); }
            else if (it.Tween.active) it.Tween.Goto(Mathf.Clamp(b - it.Start, 0f, it.End - it.Start), mode, forward);
        }
    }
}
