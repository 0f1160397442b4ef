/*
 * Plays a slider tick each time the value of the required Slider crosses to a different whole
 * number.
 */
using System;
using Managers;
using Models;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Custom
{
    [RequireComponent( typeof( Slider ) )]
    public class SliderSounds : MonoBehaviour
    {
        #region Private

        private AudioManagerFmod audioManager;
        private int lastValue;

        #endregion


        #region Inject

        [Inject]
        private void Init( AudioManagerFmod audioManager )
        {
            this.audioManager = audioManager;
            GetComponent<Slider>().onValueChanged.AddListener( OnSliderValueChanged );
        }

        #endregion


        #region Private

        private void OnSliderValueChanged( float value )
        {
            // MathF.Round rounds halves to even, so 2.4 gives 2, 2.6 gives 3 and 2.5 gives 2;
            // lastValue starts at 0, so a first move to 0.3 plays nothing.
            var roundedValue = ( int ) MathF.Round( value );
            if ( roundedValue != lastValue )
            {
                lastValue = roundedValue;
                audioManager.Play( new FmodAudioData( "UI/Main_menu/Slider", transform ) );
            }
        }

        #endregion
    }
}
