/*
 * Selection sounds for description window elements: pointer enter and move play the same FMOD
 * button-switch event at this transform, and a click plays nothing.
 */
using FMODUnity;
using Models;

namespace Custom
{
    public class DescriptionWindowElementSounds : SelectionSounds
    {
        public override void PlayPointerEnter()
        {
            audioManager.Play(new FmodAudioData("UI/Main_menu/Button_switch", transform));
        }

        public override void PlayMove()
        {
            audioManager.Play(new FmodAudioData("UI/Main_menu/Button_switch", transform));
        }

        public override void PlayClick()
        {
        }
    }
}
