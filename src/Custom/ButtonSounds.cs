/*
 * Plays the main-menu FMOD UI events for a button: one when the pointer enters, one when selection
 * moves and one on click. It uses the audio manager held by the base class.
 */
using Models;
using UnityEngine;
using UnityEngine.UI;

namespace Custom
{
    [RequireComponent(typeof(Button))]
    public class ButtonSounds : SelectionSounds
    {
        public override void PlayPointerEnter()
        {
            audioManager.Play(new FmodAudioData("UI/Main_menu/MouseIn", transform, null, 0, true, true));
        }

        public override void PlayMove()
        {
            audioManager.Play(new FmodAudioData("UI/Main_menu/Button_switch", transform, null, 0, true, true));
        }

        public override void PlayClick()
        {
            audioManager.Play(new FmodAudioData("UI/Main_menu/Button_click", transform, null, 0, true, true));
        }
    }
}
