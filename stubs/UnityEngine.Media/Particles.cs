// Stand-in for Unity's ParticleSystem (plain): play state and the module values the game sets are held; no particle
// is ever emitted.
using System;

namespace UnityEngine
{
    public partial class ParticleSystem : Component
    {
        [Serializable]
        internal sealed class MainData { public MinMaxGradient startColor = Color.white; public MinMaxCurve startSize = 1f, startLifetime = 5f; }
        [Serializable]
        internal sealed class EmissionData { public bool enabled = true; }

        private MainData mainData = new MainData();
        private EmissionData emissionData = new EmissionData();

        public MainModule main => new MainModule(mainData);
        public EmissionModule emission => new EmissionModule(emissionData);
        public bool isPlaying { get; private set; }
        public bool isPaused { get; private set; }

        public void Play() => Play(true);
        public void Play(bool withChildren) => Each(withChildren, p => { p.isPlaying = true; p.isPaused = false; });
        public void Stop() => Stop(true);
        public void Stop(bool withChildren) => Each(withChildren, p => p.isPlaying = p.isPaused = false);
        public void Pause() => Each(true, p => { if (p.isPlaying) { p.isPlaying = false; p.isPaused = true; } });

        private void Each(bool withChildren, Action<ParticleSystem> act)
        {
            if (!withChildren) act(this);
            else foreach (var p in GetComponentsInChildren<ParticleSystem>(true)) act(p);
        }

        public struct MainModule
        {
            private readonly MainData d;
            internal MainModule(MainData d) => this.d = d;
            public MinMaxGradient startColor { get => d.startColor; set => d.startColor = value; }
            public MinMaxCurve startSize { get => d.startSize; set => d.startSize = value; }
            public MinMaxCurve startLifetime { get => d.startLifetime; set => d.startLifetime = value; }
            /// <summary>For a constant size, the multiplier is that constant, as in Unity.</summary>
            public float startSizeMultiplier { get => d.startSize.constant; set => d.startSize = value; }
        }

        public struct EmissionModule
        {
            private readonly EmissionData d;
            internal EmissionModule(EmissionData d) => this.d = d;
            public bool enabled { get => d.enabled; set => d.enabled = value; }
        }

        /// <summary>
        /// Only a constant is held; Unity's MinMaxCurve also has a mode, curves and a min and max.
        /// </summary>
        [Serializable]
        public struct MinMaxCurve
        {
            public float constant;
            public MinMaxCurve(float constant) => this.constant = constant;
            public static implicit operator MinMaxCurve(float constant) => new MinMaxCurve(constant);
        }

        /// <summary>
        /// Only one color is held; Unity's MinMaxGradient also has a mode, gradients and two
        /// colors.
        /// </summary>
        [Serializable]
        public struct MinMaxGradient
        {
            public Color color;
            public MinMaxGradient(Color color) => this.color = color;
            public static implicit operator MinMaxGradient(Color color) => new MinMaxGradient(color);
        }
    }
}
