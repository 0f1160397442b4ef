// Stand-in for Unity's API: AnimationCurve (Evaluate linear between its keys) and Gradient (Evaluate over its color and alpha keys).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    [Serializable]
    public struct Keyframe
    {
        public float time, value;
    }

    [Serializable]
    public class AnimationCurve
    {
        [SerializeField] private List<Keyframe> m_Keys = new List<Keyframe>();

        public AnimationCurve() { }

        public Keyframe[] keys { get => m_Keys.ToArray(); set => m_Keys = (value ?? new Keyframe[0]).OrderBy(k => k.time).ToList(); }

        /// <summary>The value at the time: linear between the two keys around it, the end key's value outside them.</summary>
        public float Evaluate(float time)
        {
            if (m_Keys.Count == 0) return 0f;
            if (time <= m_Keys[0].time) return m_Keys[0].value;
            for (int i = 1; i < m_Keys.Count; i++)
            {
                Keyframe a = m_Keys[i - 1], b = m_Keys[i];
                // Unity evaluates a curve between two keys as a Hermite spline that uses each
                // key's tangents. This stub's keys carry only a time and a value and are joined by
                // straight lines, so its results differ from Unity's wherever the real curve would
                // bend between keys.
                if (time <= b.time) return b.time > a.time ? Mathf.LerpUnclamped(a.value, b.value, (time - a.time) / (b.time - a.time)) : b.value;
            }
            return m_Keys[m_Keys.Count - 1].value;
        }
    }

    public enum GradientMode { Blend = 0, Fixed = 1 }

    [Serializable]
    public struct GradientColorKey
    {
        public Color color;
        public float time;
        public GradientColorKey(Color col, float time) { color = col; this.time = time; }
    }

    [Serializable]
    public struct GradientAlphaKey
    {
        public float alpha, time;
        public GradientAlphaKey(float alpha, float time) { this.alpha = alpha; this.time = time; }
    }

    [Serializable]
    public class Gradient
    {
        [SerializeField] private GradientColorKey[] m_ColorKeys = { new GradientColorKey(Color.white, 0f), new GradientColorKey(Color.white, 1f) };
        [SerializeField] private GradientAlphaKey[] m_AlphaKeys = { new GradientAlphaKey(1f, 0f), new GradientAlphaKey(1f, 1f) };

        public GradientMode mode { get; set; }
        public GradientColorKey[] colorKeys { get => (GradientColorKey[])m_ColorKeys.Clone(); set => m_ColorKeys = value.OrderBy(k => k.time).ToArray(); }
        public GradientAlphaKey[] alphaKeys { get => (GradientAlphaKey[])m_AlphaKeys.Clone(); set => m_AlphaKeys = value.OrderBy(k => k.time).ToArray(); }

        public void SetKeys(GradientColorKey[] colorKeys, GradientAlphaKey[] alphaKeys) { this.colorKeys = colorKeys; this.alphaKeys = alphaKeys; }

        public Color Evaluate(float time)
        {
            var c = Sample(m_ColorKeys.Select(k => (k.time, (Vector4)k.color)).ToArray(), time, Vector4.one);
            var a = Sample(m_AlphaKeys.Select(k => (k.time, new Vector4(k.alpha, 0f, 0f, 0f))).ToArray(), time, Vector4.one);
            return new Color(c.x, c.y, c.z, a.x);
        }

        private Vector4 Sample((float time, Vector4 value)[] keys, float t, Vector4 none)
        {
            if (keys.Length == 0) return none;
            t = Mathf.Clamp01(t);
            if (t <= keys[0].time) return keys[0].value;
            for (int i = 1; i < keys.Length; i++)
            {
                var (ta, va) = keys[i - 1];
                var (tb, vb) = keys[i];
                if (t > tb) continue;
                if (mode == GradientMode.Fixed) return vb;
                return tb > ta ? va + (vb - va) * ((t - ta) / (tb - ta)) : vb;
            }
            return keys[keys.Length - 1].value;
        }
    }
}
