// Stand-in for DOTween: TweenerCore, the tweener of one value read and written through a getter and a setter, with the
// options types that name its kind (DG.Tweening.Plugins.Options) and the arithmetic of the value types it moves.
using System;
using System.Collections.Generic;
using DG.Tweening.Plugins.Options;
using UnityEngine;

namespace DG.Tweening.Core
{
    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T pNewValue);

    /// <summary>Moves a value of type T1 from a start to an end value of type T2 (the same type, or euler angles for rotations).</summary>
    public class TweenerCore<T1, T2, TPlugOptions> : Tweener where TPlugOptions : struct
    {
        public T2 startValue, endValue;
        public DOGetter<T1> getter;
        public DOSetter<T1> setter;

        internal Func<T1, T2> read = v => (T2)(object)v;               // the current value as a start value
        internal Func<T1, T2, T1> write = (current, v) => (T1)(object)v; // what to set: one axis, the alpha only, a rotation
        internal Func<T2, T2, T2> settle;                               // start, end -> where the tween goes (shortest angles)
        internal Func<T2, float, T2> path;                              // start, time -> value, for tweens off the line (shakes)
        internal bool fromSet;
        private T2 goal;

        internal TweenerCore(object target, DOGetter<T1> getter, DOSetter<T1> setter, T2 endValue, float duration) : base(duration)
        {
            this.target = target;
            this.getter = getter;
            this.setter = setter;
            this.endValue = endValue;
        }

        internal override void Startup()
        {
            if (!fromSet) startValue = read(getter());
            if (isRelative) endValue = Ops<T2>.Add(startValue, endValue);
            goal = settle != null ? settle(startValue, endValue) : endValue;
        }

        internal override void Apply(float e, int loop)
        {
            T2 v = path != null ? path(startValue, e)
                : loop == 0 && e == 1f ? goal
                : loop == 0 && e == 0f ? startValue
                : Ops<T2>.Lerp(startValue, goal, e + loop);
            setter(write(getter(), v));
        }

        /// <summary>From(value): the tween starts from the value given (or the current value plus it), at once if asked.</summary>
        internal void SetFrom(T2 value, bool setImmediately, bool relative)
        {
            if (startupDone) return;
            startValue = relative ? Ops<T2>.Add(read(getter()), value) : value;
            fromSet = true;
            if (setImmediately) setter(write(getter(), startValue));
        }

        public override Tweener ChangeEndValue(object newEndValue, float newDuration = -1f, bool snapStartValue = false)
        {
            if (!active || parent != null || !(newEndValue is T2 end)) return this;
            endValue = end;
            isRelative = false;
            if (newDuration > 0f) duration = newDuration;
            if (!startupDone) return this;
            if (snapStartValue) startValue = read(getter());
            goal = settle != null ? settle(startValue, endValue) : endValue;
            full = 0;
            isComplete = false;
            Apply(0f, 0);
            return this;
        }
    }

    /// <summary>Interpolation (unclamped) and addition of the value types tweens move.</summary>
    internal static class Ops<T>
    {
        internal static readonly Func<T, T, float, T> Lerp = (Func<T, T, float, T>)Ops.Lerps[typeof(T)];
        internal static readonly Func<T, T, T> Add = (Func<T, T, T>)Ops.Adds[typeof(T)];
    }

    internal static class Ops
    {
        internal static readonly Dictionary<Type, Delegate> Lerps = new Dictionary<Type, Delegate>
        {
            [typeof(float)] = (Func<float, float, float, float>)((a, b, t) => a + (b - a) * t),
            [typeof(int)] = (Func<int, int, float, int>)((a, b, t) => (int)Math.Round(a + (b - a) * (double)t)),
            [typeof(Vector2)] = (Func<Vector2, Vector2, float, Vector2>)Vector2.LerpUnclamped,
            [typeof(Vector3)] = (Func<Vector3, Vector3, float, Vector3>)Vector3.LerpUnclamped,
            [typeof(Color)] = (Func<Color, Color, float, Color>)Color.LerpUnclamped,
            [typeof(string)] = (Func<string, string, float, string>)Typed,
        };

        internal static readonly Dictionary<Type, Delegate> Adds = new Dictionary<Type, Delegate>
        {
            [typeof(float)] = (Func<float, float, float>)((a, b) => a + b),
            [typeof(int)] = (Func<int, int, int>)((a, b) => a + b),
            [typeof(Vector2)] = (Func<Vector2, Vector2, Vector2>)((a, b) => a + b),
            [typeof(Vector3)] = (Func<Vector3, Vector3, Vector3>)((a, b) => a + b),
            [typeof(Color)] = (Func<Color, Color, Color>)((a, b) => a + b),
            [typeof(string)] = (Func<string, string, string>)((a, b) => a + b),
        };

        /// <summary>Text typed over: the first characters of the end text, then what is left of the start text.</summary>
        private static string Typed(string from, string to, float t)
        {
            from ??= "";
            to ??= "";
            int n = (int)Math.Round(to.Length * (double)Math.Min(Math.Max(t, 0f), 1f));
            return to.Substring(0, n) + (n < from.Length ? from.Substring(n) : "");
        }
    }
}

namespace DG.Tweening.Plugins.Options
{
    public struct FloatOptions { }
    public struct VectorOptions { }
    public struct ColorOptions { }
    public struct QuaternionOptions { }
    public struct StringOptions { }
}
