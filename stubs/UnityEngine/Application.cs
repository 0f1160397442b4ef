// Stand-in for Unity's API: UnityEngine.Application — paths set by the host or a test, Quit ends the host's loop, log events.
using System;
using System.IO;
using StandIn;

namespace UnityEngine
{
    public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, LinuxEditor = 16, WebGLPlayer = 17, PS4 = 25, XboxOne = 27, Switch = 32 }
    public enum SystemLanguage { Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian, Faroese, Finnish, French, German, Greek, Hebrew, Hungarian = 18, Icelandic, Indonesian, Italian, Japanese, Korean, Latvian, Lithuanian, Norwegian, Polish, Portuguese, Romanian, Russian, SerboCroatian, Slovak, Slovenian, Spanish, Swedish, Thai, Turkish, Ukrainian, Vietnamese, ChineseSimplified, ChineseTraditional, Unknown }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        public static event LogCallback logMessageReceived;
        public static event LogCallback logMessageReceivedThreaded;
        public static event Action quitting;
        public static event Func<bool> wantsToQuit;
        public static event Action<bool> focusChanged;

        private static string dataFolder;

        public static string persistentDataPath
        {
            // Defaults to a run-data folder under the working directory and can be set; Unity's
            // path is read-only and chosen by the platform.
            get { if (dataFolder == null) dataFolder = Path.Combine(Directory.GetCurrentDirectory(), "run-data"); Directory.CreateDirectory(dataFolder); return dataFolder; }
            set => dataFolder = value;
        }

        public static string temporaryCachePath => Directory.CreateDirectory(Path.Combine(persistentDataPath, "cache")).FullName;
        public static string version { get; set; } = "1.0";
        /// <summary>
        /// Always LinuxPlayer here, whatever machine runs it; Unity reports the platform it
        /// actually runs on.
        /// </summary>
        public static RuntimePlatform platform => RuntimePlatform.LinuxPlayer;
        public static int targetFrameRate { get; set; } = -1;
        public static SystemLanguage systemLanguage { get; set; } = SystemLanguage.English;
        public static bool isQuitting { get; private set; }

        public static void Quit() => Quit(0);

        public static void Quit(int exitCode)
        {
            if (wantsToQuit != null)
                foreach (Func<bool> f in wantsToQuit.GetInvocationList())
                    if (!f()) return;
            quitting?.Invoke();
            isQuitting = true;
            Engine.RequestQuit(exitCode);
        }

        /// <summary>
        /// Only writes the URL to the console; Unity hands it to the system to open.
        /// </summary>
        public static void OpenURL(string url) => Console.WriteLine($"OpenURL: {url}");

        internal static void Emit(string message, LogType type, string stackTrace = "")
        {
            string prefix = type switch { LogType.Warning => "Warning: ", LogType.Error => "Error: ", LogType.Assert => "Assert: ", LogType.Exception => "Exception: ", _ => "" };
            Engine.Output.WriteLine(prefix + message);
            logMessageReceived?.Invoke(message, stackTrace ?? "", type);
            logMessageReceivedThreaded?.Invoke(message, stackTrace ?? "", type);
        }

        internal static void Reset()
        {
            logMessageReceived = null; logMessageReceivedThreaded = null; quitting = null; wantsToQuit = null; focusChanged = null;
            isQuitting = false;
        }
    }
}
