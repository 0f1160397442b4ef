// Stand-in for Unity's animation API (plain): the Animator keeps its parameters by hash and records the state that
// Play names; clips and controllers hold their values. Nothing is animated.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public partial class Animator : Behaviour
    {
        private readonly Dictionary<int, float> floats = new Dictionary<int, float>();
        private readonly Dictionary<int, bool> bools = new Dictionary<int, bool>();
        private readonly HashSet<int> triggers = new HashSet<int>();
        private int stateHash;

        public RuntimeAnimatorController runtimeAnimatorController { get; set; }
        public float speed { get; set; } = 1f;

        /// <summary>A stable 32-bit hash of the name (FNV-1a): the same name gives the same id in every run.</summary>
        public static int StringToHash(string name)
        {
            uint h = 2166136261;
            foreach (char c in name ?? "") h = (h ^ c) * 16777619;
            return (int)h;
        }

        public void SetFloat(string name, float value) => floats[StringToHash(name)] = value;
        public void SetBool(string name, bool value) => bools[StringToHash(name)] = value;
        public void SetBool(int id, bool value) => bools[id] = value;
        public void SetTrigger(string name) => triggers.Add(StringToHash(name));
        public void SetTrigger(int id) => triggers.Add(id);

        /// <summary>Records the state as the current one (the layer and time are not kept: nothing plays).</summary>
        public void Play(string stateName) => stateHash = StringToHash(stateName);
        public void Play(string stateName, int layer, float normalizedTime) => Play(stateName);
        public void Play(int stateNameHash) => stateHash = stateNameHash;

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) => new AnimatorStateInfo { shortNameHash = stateHash };

        /// <summary>The controller's clip named as the current state, at full weight; none when the controller has no such clip.</summary>
        public AnimatorClipInfo[] GetCurrentAnimatorClipInfo(int layerIndex)
        {
            var clip = CurrentClip();
            return clip == null ? new AnimatorClipInfo[0] : new[] { new AnimatorClipInfo { clip = clip, weight = 1f } };
        }

        private AnimationClip CurrentClip() => runtimeAnimatorController?.animationClips?.FirstOrDefault(c => c != null && StringToHash(c.name) == stateHash);
    }

    public struct AnimatorStateInfo
    {
        public int shortNameHash { get; internal set; }
        public bool IsName(string name) => Animator.StringToHash(name) == shortNameHash;
    }

    public struct AnimatorClipInfo
    {
        public AnimationClip clip { get; internal set; }
        public float weight { get; internal set; }
    }

    public partial class AnimationClip : Object
    {
        /// <summary>Seconds; set by a test for a clip whose length the game's timing rests on.</summary>
        public float length { get; set; }
    }

    public class AnimationEvent
    {
        public AnimatorClipInfo animatorClipInfo { get; internal set; }
    }

    public partial class RuntimeAnimatorController : Object
    {
        /// <summary>The controller's clips; empty for the blank controllers that stand in for the game's assets.</summary>
        public AnimationClip[] animationClips { get; set; } = new AnimationClip[0];
    }
}
