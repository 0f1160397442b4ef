/*
 * Gives a Toggle menu sounds: a change sound on every value change and a switch sound on
 * navigation moves, while pointer enter and click stay silent.
 */
using Custom;
using Models;
using UnityEngine;
using UnityEngine.UI;

namespace Audio
{
    [RequireComponent(typeof(Toggle))]
    public class ToggleSounds : SelectionSounds
    {
        private Toggle toggle;

        private void Start()
        {
            toggle = GetComponent<Toggle>();
            // The listener added here is removed in OnDestroy, which works only because both calls
            // pass the same method reference.
            toggle.onValueChanged.AddListener(PlayToggleChange);
        }

        private void OnDestroy()
        {
            toggle.onValueChanged.RemoveListener(PlayToggleChange);
        }

        /// <summary>
        /// The new value is ignored, so switching on and off play the same event at this object.
        /// </summary>
        private void PlayToggleChange(bool value)
        {
            FmodAudioData audioData = new FmodAudioData("UI/Main_menu/ToggleChange", transform);
            audioManager.Play(audioData);
        }

        public override void PlayPointerEnter()
        {
        }

        public override void PlayMove()
        {
            FmodAudioData audioData = new FmodAudioData("UI/Main_menu/Button_switch", transform);
            audioManager.Play(audioData);
        }

        public override void PlayClick()
        {
        }
    }
}
