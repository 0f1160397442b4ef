/*
 * Interactable teleport that grows into view with a scale tween whenever it is enabled. While the
 * player stands in its highlight trigger, the action input sends them to the ForestBase location.
 * HighlightedObject enter and exit events set and clear the tracked player and toggle the button
 * hint, and the input stream reaches Act only while that player is set.
 */
using System;
using Cinemachine;
using DG.Tweening;
using Managers;
using Models;
using UniRx;
using UnityEngine;
using Zenject;

namespace Custom
{
    [RequireComponent( typeof(HighlightedObject) )]
    public class Teleport : MonoBehaviour, IActionable
    {
        #region SerializeField

        [SerializeField] private float delay = 2;
        [SerializeField] private float animationDuration = 3;
        [SerializeField] Transform gfxTransform;
        [SerializeField] private float delayHide = 2;
        [SerializeField] private float animationDurationHide = 3;
        [SerializeField] private UI.General.ButtonHint buttonHint;
        [SerializeField] private bool isAutoHide;

        #endregion
        
        
        #region Private

        
        private LocationManager locationManager;
        private bool animationPlayed;
        private PlayerInputManager playerInputManager;
        
        
        #endregion


        #region Unity lifecycle

        [Inject]
        private void Init( LocationManager locationManager, PlayersManager playersManager )
        {
            this.locationManager = locationManager;
            playerInputManager = playersManager.Player.PlayerInputManager;
        }

        #endregion


        #region Private

        private HighlightedObject highlightedObject;
        private PlayerStateBehaviour player;
        private Vector3 gfxOriginalScale;


        private void Awake()
        {
            highlightedObject = GetComponent<HighlightedObject>();
            // Captured in Awake, before OnEnable starts the first tween, so it holds the authored
            // scale rather than a mid-animation one.
            gfxOriginalScale = gfxTransform.localScale;
            buttonHint.SetVisible( false );
        }


        private void Start()
        {
            highlightedObject.OnTriggered.Subscribe( player =>
            {
                this.player = player;
                buttonHint.SetVisible( true );
            } ).AddTo( this );
            highlightedObject.OnTriggerExit.Subscribe( x =>
            {
                player = null;
                buttonHint.SetVisible( false );
            } ).AddTo( this );
            // Only pressed (true) action values pass, and presses outside the trigger are dropped
            // because player is null then.
            playerInputManager.Action.Where( x => x ).Select( _ => player ).Where( player => player!=null ).Subscribe( player =>
            {
                Act( player.gameObject );
            } ).AddTo( this );
        }
        
        #endregion


        private void OnEnable()
        {
            PlayAnimation();
        }
        

        public void PlayAnimation()
        {
          var originalScale =  gfxOriginalScale;
            // After delay seconds the graphic scales from zero to its original size with an
            // overshooting OutBack ease; with the defaults the pop-in ends at 5 seconds.
            var sequence = DOTween.Sequence().AppendInterval(delay).Append( gfxTransform.DOScale(originalScale, animationDuration ).From(Vector3.zero).SetEase(Ease.OutBack ));
            if ( isAutoHide )
            {
                // Auto-hide waits delayHide more seconds and then shrinks back to zero, ending at
                // 10 seconds with the defaults.
                sequence.AppendInterval( delayHide ).Append( gfxTransform.DOScale(0, animationDurationHide).From(originalScale).SetEase( Ease.InBack ) );
            }

            sequence.OnComplete( () => animationPlayed = true );
        }


        public void Act( GameObject actor )
        {
            // Non-player actors are ignored.
            if ( actor.GetComponent<PlayerStateBehaviour>() == null )
            {
                return;
            }
            locationManager.RestartTo("ForestBase");
        }
    }
}
