/*
 * Plays the campfire ambient FMOD event at this object's position. It restarts the event on enable
 * and once a second while the object is active, and stops it on disable. Each restart stops the
 * previous instance with fade-out and releases it before starting a new one.
 */
using System;
using FMOD.Studio;
using FMODUnity;
using Managers;
using Models;
using UniRx;
using UnityEngine;
using Zenject;

namespace Custom
{
    public class FireSound : MonoBehaviour
    {
        /// <summary>
        /// Optional injection: if no AudioManagerFmod is bound, neither the enable path nor the
        /// timer starts a sound.
        /// </summary>
        [InjectOptional]
        private AudioManagerFmod audioManager;
        
        private EventInstance environmentSound;
        private bool isPlaying = false;

        private void Awake()
        {
            Observable.Interval(TimeSpan.FromSeconds(1))
                .Where(_ => audioManager != null && gameObject.activeInHierarchy)
                .Subscribe(_ =>
                {
                    environmentSound.stop(STOP_MODE.ALLOWFADEOUT);
                    environmentSound.release();
                    environmentSound = audioManager.Play(new FmodAudioData("SFX/Beach_Ambient/campfire", transform));
                })
                .AddTo(this);
        }

        private void OnEnable()
        {
            if (audioManager != null)
            {
                environmentSound.stop(STOP_MODE.ALLOWFADEOUT);
                environmentSound.release();
                environmentSound = audioManager.Play(new FmodAudioData("SFX/Beach_Ambient/campfire", transform));
            }
        }

        private void OnDisable()
        {
            environmentSound.stop(STOP_MODE.ALLOWFADEOUT);
            environmentSound.release();

        }
    }
}
