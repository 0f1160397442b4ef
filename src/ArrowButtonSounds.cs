/*
 * Plays FMOD UI sounds, positioned at this object's transform, for an arrow button's
 * pointer-enter, move and click selection events.
 */
using Custom;
using Models;

public class ArrowButtonSounds : SelectionSounds
{
    public override void PlayPointerEnter()
    {
        audioManager.Play(new FmodAudioData("UI/Main_menu/MouseIn", transform));
    }

    public override void PlayMove()
    {
        audioManager.Play(new FmodAudioData("UI/Main_menu/Button_switch", transform));
    }

    public override void PlayClick()
    {
        audioManager.Play(new FmodAudioData("UI/Main_menu/Slider", transform));
    }
}
