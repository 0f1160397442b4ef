/*
 * Runs the beach location's ambience. Enabling it starts the ambient event and fades the screen
 * transition out. Disabling it stops that event with a fade-out and releases the instance.
 */
using Managers;
using Models;
using UnityEngine;
using Zenject;

namespace Custom
{
    public class BeachLocation : MonoBehaviour
    {
        private AudioManagerFmod audioManager;
        private TransitionsFade transitionsFade;
        
        private FMOD.Studio.EventInstance environmentSound;
        
        [Inject]
        private void Init(AudioManagerFmod audioManager, TransitionsFade transitionsFade)
        {
            this.audioManager = audioManager;
            this.transitionsFade = transitionsFade;
        }

        private void OnEnable()
        {
            environmentSound = audioManager.Play(new FmodAudioData("SFX/Beach_Ambient/beach_ambience", transform, null, 0, true, true));
            transitionsFade.FadeOut();
        }

        private void OnDisable()
        {
            environmentSound.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
            // Release comes after stop so the instance is freed once its fade ends.
            environmentSound.release();
        }
    }
}
