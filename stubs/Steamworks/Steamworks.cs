// Stand-in for Steamworks.NET (Steamworks) and its SteamManager: a sign-in and achievements service kept in memory.
// Steam is not running here: SteamManager.Initialized stays false unless a test sets it; while it is false the
// stats calls fail as they do without Steam. Achievements set are kept in memory.
using System;
using System.Collections.Generic;

namespace Steamworks
{
    public struct GameOverlayActivated_t
    {
        public byte m_bActive;
    }

    /// <summary>A subscription to a Steam callback; a test posts one with Post, as Steam would on RunCallbacks.</summary>
    public sealed class Callback<T> : IDisposable
    {
        private static readonly List<Callback<T>> live = new List<Callback<T>>();
        private readonly Action<T> handler;

        static Callback() => StandIn.Engine.Resetting += live.Clear;
        private Callback(Action<T> handler) => this.handler = handler;

        public static Callback<T> Create(Action<T> handler)
        {
            var callback = new Callback<T>(handler);
            live.Add(callback);
            return callback;
        }

        public static void Post(T data)
        {
            foreach (var callback in live.ToArray()) callback.handler(data);
        }

        public void Dispose() => live.Remove(this);
    }

    public static class SteamUserStats
    {
        private static readonly Dictionary<string, bool> achievements = new Dictionary<string, bool>();

        static SteamUserStats() => StandIn.Engine.Resetting += () => achievements.Clear();

        public static bool GetAchievement(string name, out bool achieved)
        {
            achieved = SteamManager.Initialized && achievements.TryGetValue(name, out var set) && set;
            return SteamManager.Initialized;
        }

        public static bool SetAchievement(string name)
        {
            if (SteamManager.Initialized) achievements[name] = true;
            return SteamManager.Initialized;
        }

        public static bool StoreStats() => SteamManager.Initialized;
    }
}

/// <summary>Steamworks.NET's SteamManager (global namespace): whether Steam started. False unless a test sets it.</summary>
public static class SteamManager
{
    public static bool Initialized { get; private set; }

    static SteamManager() => StandIn.Engine.Resetting += () => Initialized = false;

    /// <summary>For tests: act as if Steam were (or were not) running and signed in.</summary>
    public static void SetInitializedForTests(bool initialized) => Initialized = initialized;
}
