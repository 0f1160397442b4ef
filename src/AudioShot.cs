/*
 * Pairs an audio source with its candidate clips and an optional throttle time; null means none
 * was given, and only the throttle stays writable.
 */
using UnityEngine;

public class AudioShot
{
    public readonly AudioSource audioSource;
    public readonly AudioClip[] audioClips;
    public float? throttleTime;

    public AudioShot(AudioSource audioSource, AudioClip[] audioClips, float? throttleTime = null)
    {
        this.audioSource = audioSource;
        this.audioClips = audioClips;
        this.throttleTime = throttleTime;
    }
}
