// Stand-in for DOTween: the DOTween and DOVirtual entry points, the ease curves, and the manager that moves the live tweens
// from the engine stand-in's frame hooks (Update, LateUpdate, FixedUpdate) on simulated time.
using System;
using System.Linq;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using StandIn;
using UnityEngine;

namespace DG.Tweening
{
    public static class DOTween
    {
        public static Sequence Sequence() => new Sequence();

        public static TweenerCore<float, float, FloatOptions> To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration) =>
            new TweenerCore<float, float, FloatOptions>(null, getter, setter, endValue, duration);

        /// <summary>Tweens only the alpha of a color.</summary>
        public static TweenerCore<Color, Color, ColorOptions> ToAlpha(DOGetter<Color> getter, DOSetter<Color> setter, float endValue, float duration) =>
            ShortcutExtensions.Alpha(null, getter, setter, endValue, duration);

        public static int KillAll(bool complete = false) => Kill(t => true, complete);
        public static int Kill(object targetOrId, bool complete = false) => Kill(t => Equals(t.target, targetOrId) || Equals(t.id, targetOrId), complete);

        /// <summary>Capacity is a pool size in DOTween; nothing to do here.</summary>
        public static void SetTweensCapacity(int tweenersCapacity, int sequencesCapacity) { }

        private static int Kill(Func<Tween, bool> which, bool complete)
        {
            int n = 0;
            foreach (var t in TweenManager.tweens.ToArray())
                if (t.active && which(t)) { t.Kill(complete); n++; }
            return n;
        }
    }

    public static class DOVirtual
    {
        /// <summary>A tween of a float that exists only to call back with each value.</summary>
        public static Tweener Float(float from, float to, float duration, TweenCallback<float> onVirtualUpdate)
        {
            float value = from;
            var t = DOTween.To(() => value, x => { value = x; onVirtualUpdate(x); }, to, duration);
            t.target = onVirtualUpdate;
            return t;
        }
    }

    /// <summary>The live root tweens, moved each frame by the hook of their update type; all dropped on the engine's Reset.</summary>
    internal static class TweenManager
    {
        internal static readonly System.Collections.Generic.List<Tween> tweens = new System.Collections.Generic.List<Tween>();
        /// <summary>
        /// Shakes draw from this generator, which is seeded with 1 and reseeded on the engine's
        /// Reset, so each run shakes the same way. DOTween draws from Unity's shared Random.
        /// </summary>
        internal static System.Random random = new System.Random(1);

        static TweenManager()
        {
            Engine.FixedUpdated += () => Update(UpdateType.Fixed);
            Engine.Updated += () => Update(UpdateType.Normal);
            Engine.LateUpdated += () => Update(UpdateType.Late);
            Engine.Resetting += () =>
            {
                foreach (var t in tweens.ToArray()) t.Despawn(false);
                random = new System.Random(1);
            };
        }

        private static void Update(UpdateType type)
        {
            foreach (var t in tweens.ToArray())
            {
                if (!t.active || t.updateType != type) continue;
                if (t.link is GameObject go && go == null || t.target is UnityEngine.Object o && o == null)
                {
                    t.Kill(false);          // linked object destroyed, or safe mode: the target is gone
                    continue;
                }
                if (!t.isPlaying || t.createdFrame >= Time.frameCount) continue;    // a new tween starts on the next frame
                float dt = type == UpdateType.Fixed
                    ? (t.independent ? Time.fixedUnscaledDeltaTime : Time.fixedDeltaTime)
                    : (t.independent ? Time.unscaledDeltaTime : Time.deltaTime);
                try { t.Tick(dt * t.timeScale); }
                catch (Exception e)
                {
                    Engine.Report(e);
                    t.Kill(false);
                }
            }
        }
    }

    /// <summary>Penner's ease equations: each family's In curve, Out(t) = 1 - In(1 - t), InOut joining the two halves.</summary>
    internal static class Eases
    {
        internal static float Evaluate(Ease ease, float t, float overshoot)
        {
            if (t <= 0f) return 0f;
            if (t >= 1f) return 1f;
            if (ease == Ease.Linear) return t;
            int n = ease == Ease.Unset ? Ease.OutQuad - Ease.InSine : ease - Ease.InSine;
            int family = n / 3, kind = n % 3;
            float s = kind == 2 ? overshoot * 1.525f : overshoot;
            float In(float x) => family switch
            {
                0 => 1f - Mathf.Cos(x * Mathf.PI / 2f),
                5 => Mathf.Pow(2f, 10f * (x - 1f)),
                6 => 1f - Mathf.Sqrt(1f - x * x),
                7 => x * x * ((s + 1f) * x - s),
                _ => Mathf.Pow(x, family + 1)       // Quad, Cubic, Quart, Quint
            };
            return kind == 0 ? In(t) : kind == 1 ? 1f - In(1f - t) : t < 0.5f ? In(2f * t) / 2f : 1f - In(2f - 2f * t) / 2f;
        }
    }
}
