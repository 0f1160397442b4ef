// Stand-in for DOTween: ShortcutExtensions, the DO... tweens on the engine's types (Transform, RectTransform, renderers,
// UI graphics, TextMesh Pro text, CanvasGroup, Material, Slider). The component is the tween's target.
using System;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        public static int DOKill(this Component target, bool complete = false) => DOTween.Kill(target, complete);

        // ---- Transform ---------------------------------------------------------------------------------------------

        public static TweenerCore<Vector3, Vector3, VectorOptions> DOMove(this Transform target, Vector3 endValue, float duration, bool snapping = false) =>
            V3(target, () => target.position, x => target.position = x, endValue, duration, -1);
        /// <summary>
        /// The snapping argument is ignored here and in every other tween of this class that takes
        /// it, so values are never rounded to whole numbers. DOTween rounds all tweened values to
        /// integers when snapping is true.
        /// </summary>
        public static TweenerCore<Vector3, Vector3, VectorOptions> DOMoveX(this Transform target, float endValue, float duration, bool snapping = false) =>
            V3(target, () => target.position, x => target.position = x, new Vector3(endValue, 0f, 0f), duration, 0);
        public static TweenerCore<Vector3, Vector3, VectorOptions> DOMoveY(this Transform target, float endValue, float duration, bool snapping = false) =>
            V3(target, () => target.position, x => target.position = x, new Vector3(0f, endValue, 0f), duration, 1);
        public static TweenerCore<Vector3, Vector3, VectorOptions> DOLocalMove(this Transform target, Vector3 endValue, float duration, bool snapping = false) =>
            V3(target, () => target.localPosition, x => target.localPosition = x, endValue, duration, -1);
        public static TweenerCore<Vector3, Vector3, VectorOptions> DOLocalMoveX(this Transform target, float endValue, float duration, bool snapping = false) =>
            V3(target, () => target.localPosition, x => target.localPosition = x, new Vector3(endValue, 0f, 0f), duration, 0);
        public static TweenerCore<Vector3, Vector3, VectorOptions> DOLocalMoveY(this Transform target, float endValue, float duration, bool snapping = false) =>
            V3(target, () => target.localPosition, x => target.localPosition = x, new Vector3(0f, endValue, 0f), duration, 1);
        public static TweenerCore<Vector3, Vector3, VectorOptions> DOScale(this Transform target, Vector3 endValue, float duration) =>
            V3(target, () => target.localScale, x => target.localScale = x, endValue, duration, -1);
        public static TweenerCore<Vector3, Vector3, VectorOptions> DOScale(this Transform target, float endValue, float duration) =>
            target.DOScale(new Vector3(endValue, endValue, endValue), duration);

        public static TweenerCore<Quaternion, Vector3, QuaternionOptions> DORotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast) =>
            Rotate(target, () => target.rotation, x => target.rotation = x, endValue, duration, mode);
        public static TweenerCore<Quaternion, Vector3, QuaternionOptions> DOLocalRotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast) =>
            Rotate(target, () => target.localRotation, x => target.localRotation = x, endValue, duration, mode);

        /// <summary>Shakes the local position around where it is, back there at the end.</summary>
        public static Tweener DOShakePosition(this Transform target, float duration, float strength = 1f, int vibrato = 10, float randomness = 90f,
            bool snapping = false, bool fadeOut = true)
        {
            var t = new TweenerCore<Vector3, Vector3, VectorOptions>(target, () => target.localPosition, x => target.localPosition = x, Vector3.zero, duration);
            t.path = Shake(duration, strength, vibrato, randomness, fadeOut);
            t.ease = Ease.Linear;
            return t;
        }

        /// <summary>Shakes the local rotation's angles around where they are, back there at the end.</summary>
        public static Tweener DOShakeRotation(this Transform target, float duration, float strength = 90f, int vibrato = 10, float randomness = 90f,
            bool fadeOut = true)
        {
            var t = new TweenerCore<Quaternion, Vector3, QuaternionOptions>(target, () => target.localRotation, x => target.localRotation = x, Vector3.zero, duration)
            {
                read = q => q.eulerAngles,
                write = (current, v) => Quaternion.Euler(v),
            };
            t.path = Shake(duration, strength, vibrato, randomness, fadeOut);
            t.ease = Ease.Linear;
            return t;
        }

        // ---- RectTransform -----------------------------------------------------------------------------------------

        public static TweenerCore<Vector2, Vector2, VectorOptions> DOSizeDelta(this RectTransform target, Vector2 endValue, float duration, bool snapping = false) =>
            new TweenerCore<Vector2, Vector2, VectorOptions>(target, () => target.sizeDelta, x => target.sizeDelta = x, endValue, duration);
        public static TweenerCore<Vector2, Vector2, VectorOptions> DOAnchorPosY(this RectTransform target, float endValue, float duration, bool snapping = false) =>
            new TweenerCore<Vector2, Vector2, VectorOptions>(target, () => target.anchoredPosition, x => target.anchoredPosition = x, new Vector2(0f, endValue), duration)
            {
                write = (current, v) => new Vector2(current.x, v.y),
            };

        // ---- colors and alphas -------------------------------------------------------------------------------------

        public static TweenerCore<Color, Color, ColorOptions> DOFade(this SpriteRenderer target, float endValue, float duration) =>
            Alpha(target, () => target.color, x => target.color = x, endValue, duration);
        public static TweenerCore<Color, Color, ColorOptions> DOColor(this SpriteRenderer target, Color endValue, float duration) =>
            new TweenerCore<Color, Color, ColorOptions>(target, () => target.color, x => target.color = x, endValue, duration);
        /// <summary>Image, Text and every other Graphic.</summary>
        public static TweenerCore<Color, Color, ColorOptions> DOFade(this Graphic target, float endValue, float duration) =>
            Alpha(target, () => target.color, x => target.color = x, endValue, duration);
        public static TweenerCore<Color, Color, ColorOptions> DOFade(this TMP_Text target, float endValue, float duration) =>
            Alpha(target, () => target.color, x => target.color = x, endValue, duration);
        public static TweenerCore<Color, Color, ColorOptions> DOColor(this TMP_Text target, Color endValue, float duration) =>
            new TweenerCore<Color, Color, ColorOptions>(target, () => target.color, x => target.color = x, endValue, duration);
        public static TweenerCore<float, float, FloatOptions> DOFade(this CanvasGroup target, float endValue, float duration) =>
            new TweenerCore<float, float, FloatOptions>(target, () => target.alpha, x => target.alpha = x, endValue, duration);
        public static TweenerCore<Color, Color, ColorOptions> DOFade(this Material target, float endValue, float duration) =>
            Alpha(target, () => target.color, x => target.color = x, endValue, duration);
        public static TweenerCore<float, float, FloatOptions> DOFloat(this Material target, float endValue, int propertyID, float duration) =>
            new TweenerCore<float, float, FloatOptions>(target, () => target.GetFloat(propertyID), x => target.SetFloat(propertyID, x), endValue, duration);

        // ---- other values ------------------------------------------------------------------------------------------

        public static TweenerCore<float, float, FloatOptions> DOValue(this Slider target, float endValue, float duration, bool snapping = false) =>
            new TweenerCore<float, float, FloatOptions>(target, () => target.value, x => target.value = x, endValue, duration);

        /// <summary>Types the text in: the end text's characters replace the start text's one by one.</summary>
        public static TweenerCore<string, string, StringOptions> DOTMPText(this TMP_Text target, string endValue, float duration) =>
            new TweenerCore<string, string, StringOptions>(target, () => target.text, x => target.text = x, endValue, duration);

        // ---- builders ----------------------------------------------------------------------------------------------

        /// <summary>A Vector3 tween; axis 0, 1 or 2 moves that axis only, -1 all of them.</summary>
        private static TweenerCore<Vector3, Vector3, VectorOptions> V3(object target, DOGetter<Vector3> getter, DOSetter<Vector3> setter,
            Vector3 endValue, float duration, int axis)
        {
            var t = new TweenerCore<Vector3, Vector3, VectorOptions>(target, getter, setter, endValue, duration);
            if (axis >= 0) t.write = (current, v) => { current[axis] = v[axis]; return current; };
            return t;
        }

        internal static TweenerCore<Color, Color, ColorOptions> Alpha(object target, DOGetter<Color> getter, DOSetter<Color> setter, float endValue, float duration) =>
            new TweenerCore<Color, Color, ColorOptions>(target, getter, setter, new Color(0f, 0f, 0f, endValue), duration)
            {
                write = (current, v) => new Color(current.r, current.g, current.b, v.a),
            };

        /// <summary>Rotation by euler angles: Fast takes the shortest way, FastBeyond360 the whole way, the AxisAdd modes add the angles.</summary>
        private static TweenerCore<Quaternion, Vector3, QuaternionOptions> Rotate(object target, DOGetter<Quaternion> getter, DOSetter<Quaternion> setter,
            Vector3 endValue, float duration, RotateMode mode)
        {
            var t = new TweenerCore<Quaternion, Vector3, QuaternionOptions>(target, getter, setter, endValue, duration) { read = q => q.eulerAngles };
            switch (mode)
            {
                case RotateMode.Fast:
                    t.settle = (s, e) => s + new Vector3(Mathf.DeltaAngle(s.x, e.x), Mathf.DeltaAngle(s.y, e.y), Mathf.DeltaAngle(s.z, e.z));
                    t.write = (current, v) => Quaternion.Euler(v);
                    break;
                case RotateMode.FastBeyond360:
                    t.write = (current, v) => Quaternion.Euler(v);
                    break;
                default:
                    t.settle = (s, e) => t.isRelative ? e : s + e;       // the angles are added to the start in any case
                    t.write = mode == RotateMode.LocalAxisAdd
                        ? (current, v) => Quaternion.Euler(t.startValue) * Quaternion.Euler(v - t.startValue)
                        : (Func<Quaternion, Vector3, Quaternion>)((current, v) => Quaternion.Euler(v - t.startValue) * Quaternion.Euler(t.startValue));
                    break;
            }
            return t;
        }

        /// <summary>
        /// A shake: about vibrato points a second, each roughly opposite the last (turned by up to randomness degrees), shrinking
        /// to nothing if fadeOut; the path runs through them from and back to the start value.
        /// </summary>
        private static Func<Vector3, float, Vector3> Shake(float duration, float strength, int vibrato, float randomness, bool fadeOut)
        {
            // The shake's points come from TweenManager's shared System.Random. It is seeded with
            // 1 and reseeded on the engine's Reset, so the same series of shakes repeats from run
            // to run, unlike DOTween, whose shakes use Unity's random numbers.
            var rnd = TweenManager.random;
            int n = Math.Max(2, (int)(vibrato * duration));
            var points = new Vector3[n + 1];
            Vector3 dir = RandomDirection(rnd);
            for (int i = 1; i < n; i++)
            {
                dir = Quaternion.AngleAxis((float)(rnd.NextDouble() * 2 - 1) * randomness, RandomDirection(rnd)) * -dir;
                points[i] = dir * (strength * (fadeOut ? (n - i) / (float)n : 1f));
            }
            return (start, t) =>
            {
                float at = Mathf.Clamp01(t) * n;
                int i = Math.Min((int)at, n - 1);
                return start + Vector3.LerpUnclamped(points[i], points[i + 1], at - i);
            };
        }

        private static Vector3 RandomDirection(System.Random rnd)
        {
            while (true)
            {
                var v = new Vector3((float)rnd.NextDouble() * 2 - 1, (float)rnd.NextDouble() * 2 - 1, (float)rnd.NextDouble() * 2 - 1);
                float m = v.magnitude;
                if (m > 0.01f && m <= 1f) return v / m;
            }
        }
    }
}
