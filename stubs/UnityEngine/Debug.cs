// Stand-in for Unity's API: UnityEngine.Debug — messages to standard output; drawing does nothing.
using System;
using StandIn;

namespace UnityEngine
{
    public enum LogType { Error = 0, Assert = 1, Warning = 2, Log = 3, Exception = 4 }

    public class Debug
    {
        public static void Log(object message) => Application.Emit(Text(message), LogType.Log);
        public static void LogWarning(object message) => Application.Emit(Text(message), LogType.Warning);
        public static void LogError(object message) => Application.Emit(Text(message), LogType.Error);
        public static void LogException(Exception exception) => Application.Emit(exception.ToString(), LogType.Exception, exception.StackTrace);

        /// <summary>
        /// Draws nothing in this stub, unlike Unity, which draws the line in the Scene view.
        /// </summary>
        public static void DrawLine(Vector3 start, Vector3 end, Color color) { }

        private static string Text(object message) => message?.ToString() ?? "Null";
    }
}
