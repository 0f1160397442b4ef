// Stand-in for Unity's audio API (plain): sources, clips and listeners hold their settings and play state; nothing sounds.
namespace UnityEngine
{
    public partial class AudioClip
    {
        public float length { get; internal set; }
    }

    public partial class AudioSource
    {
        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public float pitch { get; set; } = 1f;
        public Audio.AudioMixerGroup outputAudioMixerGroup { get; set; }
        /// <summary>True after Play until Stop (no clip ever ends here, since nothing plays).</summary>
        public bool isPlaying { get; private set; }

        public void Play() => isPlaying = true;
        public void PlayOneShot(AudioClip clip) { }
    }

    public partial class AudioListener : Behaviour { }
}

namespace UnityEngine.Audio
{
    public class AudioMixerGroup : Object { }
}
