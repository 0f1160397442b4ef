/*
 * Concrete selection sounds for menus: pointer entry and navigation moves play FMOD UI events at
 * this object's position, while clicks stay silent.
 */
using Managers;
using Models;

namespace Custom
{
    public class SelectableSounds : SelectionSounds
    {
        #region Public

        public override void PlayPointerEnter()
        {
            audioManager.Play( new FmodAudioData( "UI/Main_menu/MouseIn", transform ) );
        }


        public override void PlayMove()
        {
            audioManager.Play( new FmodAudioData( "UI/Main_menu/Button_switch", transform ) );
        }


        public override void PlayClick()
        {
        }

        #endregion
    }
}
