// Stand-in for DOTween: TweenSettingsExtensions (settings, callbacks, From, building sequences) and TweenExtensions
// (controlling a tween and asking about it). Like DOTween they do nothing on a null or killed tween.
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using UnityEngine;

namespace DG.Tweening
{
    public static class TweenSettingsExtensions
    {
        private static bool Ok(Tween t) => t != null && t.active;

        public static T SetLoops<T>(this T t, int loops) where T : Tween { if (Ok(t)) t.loops = loops < 0 ? -1 : loops == 0 ? 1 : loops; return t; }
        public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween { if (Ok(t)) t.loopType = loopType; return t.SetLoops(loops); }
        public static T SetEase<T>(this T t, Ease ease) where T : Tween { if (Ok(t)) t.ease = ease; return t; }
        public static T SetEase<T>(this T t, Ease ease, float overshoot) where T : Tween { if (Ok(t)) { t.ease = ease; t.overshoot = overshoot; } return t; }
        public static T SetRelative<T>(this T t, bool isRelative = true) where T : Tween { if (Ok(t) && !t.startupDone) t.isRelative = isRelative; return t; }

        public static T SetDelay<T>(this T t, float delay) where T : Tween
        {
            if (!Ok(t) || t.playedOnce || t.parent != null) return t;
            t.delay = delay;
            t.elapsedDelay = 0f;
            t.delayComplete = delay <= 0f;
            return t;
        }

        /// <summary>isIndependentUpdate: moved by unscaled time.</summary>
        public static T SetUpdate<T>(this T t, bool isIndependentUpdate) where T : Tween => t.SetUpdate(UpdateType.Normal, isIndependentUpdate);
        public static T SetUpdate<T>(this T t, UpdateType updateType, bool isIndependentUpdate = false) where T : Tween
        {
            if (Ok(t)) { t.updateType = updateType; t.independent = isIndependentUpdate; }
            return t;
        }

        public static T OnPlay<T>(this T t, TweenCallback action) where T : Tween { if (Ok(t)) t.onPlay = action; return t; }
        public static T OnUpdate<T>(this T t, TweenCallback action) where T : Tween { if (Ok(t)) t.onUpdate = action; return t; }
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { if (Ok(t)) t.onComplete = action; return t; }

        // ---- From ------------------------------------------------------------------------------------------------

        public static TweenerCore<T1, T2, TPlugOptions> From<T1, T2, TPlugOptions>(this TweenerCore<T1, T2, TPlugOptions> t, T2 fromValue,
            bool setImmediately = true, bool isRelative = false) where TPlugOptions : struct
        {
            if (Ok(t)) t.SetFrom(fromValue, setImmediately, isRelative);
            return t;
        }

        /// <summary>A color tween from the given alpha.</summary>
        public static TweenerCore<Color, Color, ColorOptions> From(this TweenerCore<Color, Color, ColorOptions> t, float fromAlphaValue,
            bool setImmediately = true, bool isRelative = false)
        {
            if (!Ok(t)) return t;
            var c = t.getter();
            c.a = isRelative ? c.a + fromAlphaValue : fromAlphaValue;
            t.SetFrom(c, setImmediately, false);
            return t;
        }

        /// <summary>A Vector3 tween from the given value on every axis.</summary>
        public static TweenerCore<Vector3, Vector3, VectorOptions> From(this TweenerCore<Vector3, Vector3, VectorOptions> t, float fromValue,
            bool setImmediately = true, bool isRelative = false) =>
            t.From(new Vector3(fromValue, fromValue, fromValue), setImmediately, isRelative);

        // ---- sequences -------------------------------------------------------------------------------------------

        public static Sequence Append(this Sequence s, Tween t) => Ok(s) ? s.Add(s.duration, t, false) : s;
        /// <summary>At the time of the tween added last.</summary>
        public static Sequence Join(this Sequence s, Tween t) => Ok(s) ? s.Add(s.LastInsert, t, false) : s;
        public static Sequence AppendInterval(this Sequence s, float interval) { if (Ok(s) && !s.startupDone) s.duration += interval; return s; }
        public static Sequence AppendCallback(this Sequence s, TweenCallback callback) => Ok(s) ? s.AddCallback(s.duration, callback, false) : s;
        public static Sequence InsertCallback(this Sequence s, float atPosition, TweenCallback callback) => Ok(s) ? s.AddCallback(atPosition, callback, false) : s;
    }

    public static class TweenExtensions
    {
        public static T Play<T>(this T t) where T : Tween { t?.Play(); return t; }
        /// <summary>
        /// Only clears the playing flag; DOTween's Pause also fires the tween's OnPause callback,
        /// which this stub has no slot for.
        /// </summary>
        public static T Pause<T>(this T t) where T : Tween { if (t != null && t.active && t.parent == null) t.isPlaying = false; return t; }
        /// <summary>Kills the tween (after completing it if asked): OnKill fires and it does no more. Nested tweens are left to their sequence.</summary>
        public static void Kill(this Tween t, bool complete = false) { if (t != null && t.parent == null) t.Kill(complete); }

        public static bool IsActive(this Tween t) => t != null && t.active;
    }
}
