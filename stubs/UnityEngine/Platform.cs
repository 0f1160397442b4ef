// Stand-in for Unity's API: the player's platform settings as plain values (Screen, Resolution, QualitySettings, Cursor,
// SystemInfo), back to their defaults on StandIn.Engine.Reset; PlayerPrefs kept in a file under Application.persistentDataPath.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using StandIn;

namespace UnityEngine
{
    public enum FullScreenMode { ExclusiveFullScreen = 0, FullScreenWindow = 1, MaximizedWindow = 2, Windowed = 3 }
    public enum CursorLockMode { None = 0, Locked = 1, Confined = 2 }
    public enum CursorMode { Auto = 0, ForceSoftware = 1 }

    public struct Resolution
    {
        public int width { get; set; }
        public int height { get; set; }
        public int refreshRate { get; set; }
        public override string ToString() => $"{width} x {height} @ {refreshRate}Hz";
    }

    public static class Screen
    {
        /// <summary>
        /// Screen.resolutions always returns these three 60 Hz modes, whereas Unity lists the modes
        /// the display supports.
        /// </summary>
        private static readonly Resolution[] modes =
        {
            new Resolution { width = 1280, height = 720, refreshRate = 60 }, new Resolution { width = 1600, height = 900, refreshRate = 60 },
            new Resolution { width = 1920, height = 1080, refreshRate = 60 }
        };

        private static Resolution current;

        static Screen()
        {
            Defaults();
            Engine.Resetting += Defaults;
        }

        private static void Defaults()
        {
            // Starts at 1920 x 1080, the last mode, rather than a size taken from the display as
            // in Unity.
            current = modes[modes.Length - 1];
            fullScreenMode = FullScreenMode.FullScreenWindow;
            dpi = 96f;
            sleepTimeout = -2;
        }

        public static int width => current.width;
        public static int height => current.height;
        public static Resolution currentResolution => current;
        public static Resolution[] resolutions => (Resolution[])modes.Clone();
        public static FullScreenMode fullScreenMode { get; set; }
        public static bool fullScreen { get => fullScreenMode != FullScreenMode.Windowed; set => fullScreenMode = value ? FullScreenMode.FullScreenWindow : FullScreenMode.Windowed; }
        public static float dpi { get; set; }
        public static int sleepTimeout { get; set; }

        public static void SetResolution(int width, int height, bool fullscreen, int preferredRefreshRate) =>
            SetResolution(width, height, fullscreen ? FullScreenMode.FullScreenWindow : FullScreenMode.Windowed, preferredRefreshRate);
        public static void SetResolution(int width, int height, FullScreenMode fullscreenMode, int preferredRefreshRate = 0)
        {
            // The new size shows at once; Unity switches at the end of the frame, and in windowed
            // mode its currentResolution stays the desktop's.
            current = new Resolution { width = width, height = height, refreshRate = preferredRefreshRate > 0 ? preferredRefreshRate : current.refreshRate };
            fullScreenMode = fullscreenMode;
        }
    }

    public static class QualitySettings
    {
        static QualitySettings() => Engine.Resetting += () => { vSyncCount = 1; qualityLevel = 0; };
        public static int vSyncCount { get; set; } = 1;
        public static int qualityLevel { get; set; }
    }

    public static class Cursor
    {
        static Cursor() => Engine.Resetting += () => { visible = true; lockState = CursorLockMode.None; texture = null; hotspot = Vector2.zero; };
        public static bool visible { get; set; } = true;
        public static CursorLockMode lockState { get; set; }
        /// <summary>The image and hot spot last set (kept for a test to read; nothing is drawn).</summary>
        internal static Texture2D texture;
        internal static Vector2 hotspot;
        /// <summary>
        /// cursorMode is ignored; Unity uses it to pick a hardware or software cursor.
        /// </summary>
        public static void SetCursor(Texture2D texture, Vector2 hotspot, CursorMode cursorMode) { Cursor.texture = texture; Cursor.hotspot = hotspot; }
    }

    public static class SystemInfo
    {
        /// <summary>
        /// Fixed strings, unlike Unity, which reports the actual device.
        /// </summary>
        public static string deviceModel => "Stand-in PC";
        public static string deviceUniqueIdentifier => "00000000000000000000000000000000";
        public static string operatingSystem => Environment.OSVersion.ToString();
        public static string graphicsDeviceName => "Stand-in renderer";
    }

    /// <summary>Keys and their string values, in PlayerPrefs.json under persistentDataPath; written through on each change.</summary>
    public static class PlayerPrefs
    {
        private sealed class Store
        {
            public Dictionary<string, string> strings = new Dictionary<string, string>();
        }

        private static Store store;
        private static string loadedFrom;

        static PlayerPrefs() => Engine.Resetting += () => { store = null; loadedFrom = null; };

        private static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");

        private static Store Data
        {
            get
            {
                var path = FilePath;
                if (store == null || loadedFrom != path)
                {
                    store = File.Exists(path) ? JsonConvert.DeserializeObject<Store>(File.ReadAllText(path)) ?? new Store() : new Store();
                    loadedFrom = path;
                }
                return store;
            }
        }

        public static void SetString(string key, string value) { Data.strings[key] = value ?? ""; Save(); }
        public static string GetString(string key, string defaultValue = "") => Data.strings.TryGetValue(key, out var v) ? v : defaultValue;
        public static void DeleteAll() { store = new Store(); loadedFrom = FilePath; Save(); }
        public static void Save() => File.WriteAllText(FilePath, JsonConvert.SerializeObject(Data, Formatting.Indented));
    }
}
