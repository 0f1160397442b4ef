// Stand-in for Unity's API: UnityEngine.Time — simulated time, advanced by the stand-in's frame loop (StandIn.Engine).
using StandIn;

namespace UnityEngine
{
    public static class Time
    {
        internal static float scaledTime, unscaledTimeValue, fixedTimeValue, frameDelta, unscaledFrameDelta, levelLoadTime;
        internal static int frames;
        internal static bool inFixedStep;
        private static float scale = 1f;

        public static float time => inFixedStep ? fixedTimeValue : scaledTime;
        public static float deltaTime => inFixedStep ? fixedDeltaTime : frameDelta;
        public static float unscaledDeltaTime => unscaledFrameDelta;
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float fixedUnscaledDeltaTime => fixedDeltaTime;
        /// <summary>
        /// Returns the stored unscaled time; Unity's reads the real clock, so there it moves even
        /// within a frame.
        /// </summary>
        public static float realtimeSinceStartup => unscaledTimeValue;
        public static double realtimeSinceStartupAsDouble => unscaledTimeValue;
        public static int frameCount => frames;
        public static float timeScale { get => scale; set => scale = value < 0f ? 0f : value; }

        internal static void Reset()
        {
            scaledTime = unscaledTimeValue = fixedTimeValue = frameDelta = unscaledFrameDelta = levelLoadTime = 0f;
            frames = 0; inFixedStep = false; scale = 1f; fixedDeltaTime = 0.02f;
        }
    }
}
