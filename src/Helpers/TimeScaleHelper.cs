/*
 * Static wrapper around Time.timeScale that remembers one previous value, so ChangeTo or Pause can
 * be undone with Restore, while Reset returns to normal speed 1.
 */
using UnityEngine;

namespace Helpers
{
    public static class TimeScaleHelper
    {
        private const float DefaultTime = 1;
        
        private static float lastTime = DefaultTime;

        public static void ChangeTo(float timeScale)
        {
            lastTime = Time.timeScale;
            Time.timeScale = timeScale;
        }

        public static void Pause()
        {
            // Only one level is stored: two Pause calls in a row save 0 the second time, so
            // Restore then leaves time stopped.
            lastTime = Time.timeScale;
            Time.timeScale = 0;
        }

        public static void Restore()
        {
            Time.timeScale = lastTime;
        }

        public static void Reset()
        {
            Time.timeScale = DefaultTime;
        }
    }
}
