using UnityEngine;

/// <summary>
/// The audio sources of an actor or a projectile, kept on a child object and found with
/// GetComponentInChildren: one for its common sounds (steps, swings, shots), one for hits, one for its voice.
/// </summary>
public class AudioContainer : MonoBehaviour
{
    /// <summary>
    /// AxeThrowState changes this source's pitch and volume when it starts preparing.
    /// </summary>
    public AudioSource commonAudioSource;
    public AudioSource hitAudioSource;
    public AudioSource voiceAudioSource;
}
