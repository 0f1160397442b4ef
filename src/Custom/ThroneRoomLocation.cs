/*
 * Sets up the throne room on injection by placing the player at the serialized start point and
 * adding 10 to the player's isGroundedIndex, then fades out the transition overlay whenever the
 * object is enabled.
 */
using FMOD.Studio;
using Managers;
using UnityEngine;
using Zenject;

namespace Custom
{
    public class ThroneRoomLocation : MonoBehaviour
    {
        #region SerializeField

        [SerializeField]
        private Transform playerStartPosition;

        #endregion


        #region Private

        private AudioManagerFmod audioManager;
        private TransitionsFade transitionsFade;
        EventInstance environmentSound;

        #endregion


        #region UnityLifecycle

        [Inject]
        private void Init( PlayersManager playersManager, AudioManagerFmod audioManager, TransitionsFade transitionsFade )
        {
            this.audioManager = audioManager;
            this.transitionsFade = transitionsFade;
            playersManager.Player.transform.position = playerStartPosition.position;
            playersManager.Player.isGroundedIndex.Value += 10;
        }
        
        
        private void OnEnable()
        {
            // Needs transitionsFade to be injected before this object is enabled.
            transitionsFade.FadeOut();
        }
        
        #endregion
    }
}
