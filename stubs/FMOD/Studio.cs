// Stand-in for FMOD's core and Studio API (FMOD, FMOD.Studio): a plain audio engine that plays nothing.
// An event instance keeps its playback state, parameters, volume, paused flag and 3D attributes; a bus keeps
// its volume and paused flag per path (RuntimeManager), so what the game sets reads back; a VCA is an empty handle.
using System.Collections.Generic;

namespace FMOD
{
    public enum RESULT { OK, ERR_INVALID_HANDLE, ERR_EVENT_NOTFOUND }

    public struct VECTOR { public float x, y, z; }

    public struct ATTRIBUTES_3D { public VECTOR position, velocity, forward, up; }
}

namespace FMOD.Studio
{
    public enum STOP_MODE { ALLOWFADEOUT, IMMEDIATE }

    public enum PLAYBACK_STATE { PLAYING, SUSTAINING, STOPPED, STARTING, STOPPING }

    /// <summary>A handle to an event instance; default is an invalid handle, on which every call answers ERR_INVALID_HANDLE.</summary>
    public struct EventInstance
    {
        /// <summary>The stand-in's state behind the handle.</summary>
        public sealed class Data
        {
            public string Path;
            public PLAYBACK_STATE State = PLAYBACK_STATE.STOPPED;
            public bool Paused, Released;
            public float Volume = 1f;
            public ATTRIBUTES_3D Attributes;
            public UnityEngine.Transform AttachedTo;
            public readonly Dictionary<string, float> Parameters = new Dictionary<string, float>();
            public readonly Dictionary<string, string> Labels = new Dictionary<string, string>();
        }

        public Data State { get; }

        internal EventInstance(string path) => State = new Data { Path = path };

        private RESULT Do(System.Action<Data> change)
        {
            if (!isValid()) return RESULT.ERR_INVALID_HANDLE;
            change(State);
            return RESULT.OK;
        }

        /// <summary>A released instance stays valid while it plays, as in FMOD; once stopped it is gone.</summary>
        public bool isValid() => State != null && !(State.Released && State.State == PLAYBACK_STATE.STOPPED);
        public RESULT start() => Do(d => d.State = PLAYBACK_STATE.PLAYING);
        public RESULT stop(STOP_MODE mode) => Do(d => d.State = PLAYBACK_STATE.STOPPED);
        public RESULT release() => Do(d => d.Released = true);
        public RESULT setPaused(bool paused) => Do(d => d.Paused = paused);
        public RESULT setVolume(float volume) => Do(d => d.Volume = volume);
        public RESULT set3DAttributes(ATTRIBUTES_3D attributes) => Do(d => d.Attributes = attributes);
        public RESULT setParameterByName(string name, float value, bool ignoreSeekSpeed = false) => Do(d => d.Parameters[name] = value);
        public RESULT setParameterByNameWithLabel(string name, string label, bool ignoreSeekSpeed = false) => Do(d => d.Labels[name] = label);

        public RESULT getPlaybackState(out PLAYBACK_STATE state)
        {
            state = State?.State ?? PLAYBACK_STATE.STOPPED;
            return State == null ? RESULT.ERR_INVALID_HANDLE : RESULT.OK;
        }
    }

    /// <summary>A mixer bus: its volume and paused flag, kept per path by RuntimeManager.</summary>
    internal sealed class MixerState
    {
        public float Volume = 1f;
        public bool Paused;
    }

    public struct Bus
    {
        private readonly MixerState state;
        internal Bus(MixerState state) => this.state = state;
        public RESULT setVolume(float volume) { if (state == null) return RESULT.ERR_INVALID_HANDLE; state.Volume = volume; return RESULT.OK; }
        public RESULT setPaused(bool paused) { if (state == null) return RESULT.ERR_INVALID_HANDLE; state.Paused = paused; return RESULT.OK; }
        public RESULT getVolume(out float volume) { volume = state?.Volume ?? 0f; return state == null ? RESULT.ERR_INVALID_HANDLE : RESULT.OK; }
        public RESULT getPaused(out bool paused) { paused = state?.Paused ?? false; return state == null ? RESULT.ERR_INVALID_HANDLE : RESULT.OK; }
    }

    public struct VCA
    {
    }
}

// Named only in a `using` by the game's files; nothing of it is used.
namespace FMODUtils { internal static class Placeholder { } }
