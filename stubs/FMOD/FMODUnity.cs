// Stand-in for FMOD's Unity integration (FMODUnity): RuntimeManager creating event instances and handing out buses by
// path, StudioListener as a plain component, ParamRef as an empty type, RuntimeUtils.To3DAttributes.
using System.Collections.Generic;
using FMOD;
using FMOD.Studio;
using UnityEngine;

namespace FMODUnity
{
    public static class RuntimeManager
    {
        private static readonly Dictionary<string, MixerState> buses = new Dictionary<string, MixerState>();

        static RuntimeManager() => StandIn.Engine.Resetting += () => buses.Clear();

        private static MixerState Mixer(Dictionary<string, MixerState> all, string path) =>
            all.TryGetValue(path, out var state) ? state : all[path] = new MixerState();

        /// <summary>
        /// Any path yields a working instance or bus here; FMOD's Unity integration throws
        /// EventNotFoundException or BusNotFoundException when no loaded bank holds the path.
        /// </summary>
        public static EventInstance CreateInstance(string path) => new EventInstance(path);
        public static Bus GetBus(string path) => new Bus(Mixer(buses, path));

        public static void AttachInstanceToGameObject(EventInstance instance, Transform transform)
        {
            if (!instance.isValid()) return;
            instance.State.AttachedTo = transform;
            instance.set3DAttributes(transform.To3DAttributes());
        }
    }

    public static class RuntimeUtils
    {
        public static VECTOR ToFMODVector(this Vector3 v) => new VECTOR { x = v.x, y = v.y, z = v.z };

        public static ATTRIBUTES_3D To3DAttributes(this Transform transform) => new ATTRIBUTES_3D
        {
            position = transform.position.ToFMODVector(),
            forward = (transform.rotation * Vector3.forward).ToFMODVector(),
            up = (transform.rotation * Vector3.up).ToFMODVector(),
        };
    }

    public class StudioListener : MonoBehaviour { }

    [System.Serializable]
    public class ParamRef
    {
    }
}
