/*
 * Plays the magic circle explosion sound at this object's position whenever Play is called, using
 * the injected FMOD audio manager.
 */
using Managers;
using Models;
using UnityEngine;
using Zenject;

public class MagicCircleExplodeSound : MonoBehaviour
{
    private AudioManagerFmod audioManager;

    [Inject]
    private void Init(AudioManagerFmod audioManager)
    {
        this.audioManager = audioManager;
    }

    public void Play()
    {
        audioManager.Play(new FmodAudioData("Actors/Enemies/Magician/MagicianCircleExplode", transform));
    }
}
