/*
 * Persistent full-screen fade overlay that drives a CanvasGroup's alpha with DOTween and exposes
 * fade events as observables. Start detaches it from its parent and marks it DontDestroyOnLoad, so
 * it survives scene changes.
 */
using System;
using DG.Tweening;
using UniRx;
using UnityEngine;

namespace Custom
{
    public class TransitionsFade : MonoBehaviour
    {
        private readonly Subject<Unit> onFadeIn = new Subject<Unit>();
        private readonly Subject<Unit> onFadeOut = new Subject<Unit>();

        [SerializeField] private float animationDuration;

        [SerializeField]
        private CanvasGroup canvasGroup;
        [SerializeField]
        private GameObject loadingText;

        public IObservable<Unit> OnFadeIn;
        public IObservable<Unit> OnFadeOut;


        private void Awake()
        {
            // Assigned in Awake, so subscribers must read OnFadeIn and OnFadeOut after this
            // object's Awake or they get null.
            OnFadeIn = onFadeIn.AsObservable();
            OnFadeOut = onFadeOut.AsObservable();
        }


        private void Start()
        {
            transform.SetParent( null );
            DontDestroyOnLoad( this );
        }


        public void ActivateLoadingTextOnce()
        {
            loadingText.gameObject.SetActive( true );
        }


        public void FastFade( float value )
        {
            canvasGroup.alpha = value;
        }
        
        public Sequence FadeIn()
        {
            // Fires as the fade begins, before the overlay is opaque.
            onFadeIn.OnNext( Unit.Default );
            return DOTween.Sequence().Append( canvasGroup.DOFade( 1, animationDuration ) );
        }


        public Sequence FadeOut()
        {
            // OnFadeOut fires and the loading text hides only when alpha reaches zero.
            return DOTween.Sequence().Append( canvasGroup.DOFade( 0, animationDuration ) ).OnComplete( () =>
            {
                onFadeOut.OnNext( Unit.Default );
                loadingText.gameObject.SetActive( false );
            } );
        }


        /// <summary>
        /// Runs onFadeStart, fades to opaque, runs onFade while the screen is covered, fades back
        /// and runs onFadeEnd; it takes twice animationDuration and raises neither fade event.
        /// </summary>
        public Sequence BlinkFade( Action onFadeStart=null,Action onFade=null, Action onFadeEnd=null )
        {
            Sequence sequence = DOTween.Sequence();
            if ( onFadeStart != null )
            {
                sequence.AppendCallback( () => onFadeStart() );
            }

            sequence.Append( canvasGroup.DOFade( 1, animationDuration ) );
            if ( onFade != null )
            {
                sequence.AppendCallback( () => onFade() );
            }

            sequence.Append( canvasGroup.DOFade( 0, animationDuration ) );
            if ( onFadeEnd != null )
            {
                sequence.AppendCallback( () => onFadeEnd() );
            }

            return sequence;
        }
    }
}
