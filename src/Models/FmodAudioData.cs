using System.Collections.Generic;
using UnityEngine;

namespace Models
{
    /// <summary>
    /// What AudioManagerFmod needs to play one FMOD event: its path under "event:/", where it sounds (none for a 2D
    /// sound), the event parameters to set, and whether the instance follows the transform and is released once started.
    /// </summary>
    public class FmodAudioData
    {
        public string Path { get; }
        public Transform Transform { get; }
        public Dictionary<string, float> Parameters { get; }
        public bool IsNeedToAttach { get; }
        public bool IsNeedToAutoRelease { get; }

        public FmodAudioData(string path, Transform transform = null, Dictionary<string, float> parameters = null,
            float overlapDurationMin = 0f, bool isNeedToAttach = false, bool isAutoRelease = true, bool is2d = false)
        {
            // A null path is stored as an empty string.
            Path = path ?? string.Empty;
            // A 2D sound never keeps a transform, even if one is passed.
            Transform = is2d ? null : transform;
            // This may be null when no parameters are given.
            Parameters = parameters;
            IsNeedToAttach = isNeedToAttach;
            IsNeedToAutoRelease = isAutoRelease;
        }

        /// <summary>The same sound by the other name some scripts give the transform (a call with a path and a transform).</summary>
        public FmodAudioData(string path, Transform attachTo) : this(path, attachTo, null)
        {
        }
    }
}
