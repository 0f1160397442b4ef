/*
 * Base component that turns UI pointer-enter, navigation-move and button-click events into sound
 * calls that subclasses implement. Zenject's Init supplies the audio manager, hooks the Button
 * click if one is present and caches the Selectable that OnMove navigates from. Serialized flags
 * mute each kind of event separately, and a disabled component plays nothing.
 */
using Managers;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Zenject;

namespace Custom
{
    public abstract class SelectionSounds : MonoBehaviour, IMoveHandler, IPointerEnterHandler
    {
        #region Protected

        protected AudioManagerFmod audioManager;
        protected Selectable selectable;
        protected const float MoveMagnitudeForSwitchSound = 0.1f;

        #endregion


        #region SerializeField

        [SerializeField]
        private bool isForSettings;
        [SerializeField]
        private bool ignoreClickSound;
        [SerializeField]
        private bool ignoreSwitchSound;
        [SerializeField]
        private bool ignorePointerEnterSound;
        [SerializeField]
        private bool ignoreMoveCheckingForNextElement;

        #endregion


        #region Inject

        [Inject]
        private void Init( AudioManagerFmod audioManager )
        {
            this.audioManager = audioManager;

            // The click hook exists only on objects with a Button; without one, PlayClick is never
            // triggered.
            if ( GetComponent<Button>() != null )
            {
                GetComponent<Button>().onClick.AddListener( OnClick );
            }

            selectable = GetComponent<Selectable>();
        }

        #endregion


        #region Public

        public abstract void PlayPointerEnter();
        public abstract void PlayMove();
        public abstract void PlayClick();


        public void OnPointerEnter( PointerEventData eventData )
        {
            if ( enabled && !ignorePointerEnterSound )
            {
                PlayPointerEnter();
            }
        }


        public virtual void Start()
        {
        }


        public void OnMove( AxisEventData eventData )
        {
            if ( !enabled || ignoreSwitchSound )
            {
                return;
            }

            // Skips the neighbour check and sounds on every move event, whatever its direction or
            // size.
            if ( ignoreMoveCheckingForNextElement )
            {
                PlayMove();
                return;
            }

            // Small stick drift, with both axes at or below 0.1, makes no sound; for example
            // (0.05, 0.08) is ignored while (0.3, 0) is checked.
            if ( Mathf.Abs( eventData.moveVector.x ) > MoveMagnitudeForSwitchSound || Mathf.Abs( eventData.moveVector.y ) > MoveMagnitudeForSwitchSound )
            {
                var nextSelectable = selectable.FindSelectable( eventData.moveVector );

                // special check for settings left & right selecting because they don't have [on Up, on Down option]
                if ( isForSettings )
                {
                    // A horizontal move with no explicit left or right target stays silent even
                    // when FindSelectable would find an automatic neighbour; y must be exactly
                    // zero for this check to apply.
                    if ( eventData.moveVector.x < -0.5f && eventData.moveVector.y == 0 )
                    {
                        if ( selectable.navigation.selectOnLeft == null )
                        {
                            return;
                        }
                    }
                    if ( eventData.moveVector.x > 0.5f && eventData.moveVector.y == 0 )
                    {
                        if ( selectable.navigation.selectOnRight == null )
                        {
                            return;
                        }
                    }
                }

                // Sound plays only when navigation has somewhere to go, so pressing against an
                // edge is silent.
                if ( nextSelectable != null )
                {
                    PlayMove();
                }
            }
        }


        private void OnClick()
        {
            if ( enabled && !ignoreClickSound )
            {
                PlayClick();
            }
        }

        #endregion
    }
}
