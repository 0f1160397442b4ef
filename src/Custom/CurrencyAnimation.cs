/*
 * Animates a currency counter when an amount is added. The counter is first shown at its previous
 * value with a floating "+n" label. The label then drifts and fades, and the counter switches to
 * the new value with a glow and a scale pulse. Subclasses supply the value through currencyValue
 * and can hook Initialize.
 */
using Architecture;
using DG.Tweening;
using Managers;
using TMPro;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Custom
{
    public class CurrencyAnimation : MonoBehaviour
    {
        [SerializeField] private float animationDuration = 1f;
        [SerializeField] private float moveYPosition = -28;
        [SerializeField] private TextMeshProUGUI animatedText;
        [SerializeField] private Ease movementEase;
        [SerializeField] private float scaleAnimationDuration = 0.5f;
        [SerializeField] private float currencyScale = 1.3f;
        [SerializeField] private UiGlowFlash glow;
        [SerializeField] private Transform scaleCurrency;
        [SerializeField] private Ease scaleEase;
        [SerializeField] private TextMeshProUGUI currencyCount;
        
        protected RoomExpManager roomExpManager;
        protected GameManager gameManager;
        protected GlobalEventManager eventManager;
        
        private Sequence sequence;
        private Vector3 animatedTextPosition;
        private Vector3 currencyDefaultScale;
        private RectTransform animatedTextRect;
        private int addedCurrency;
        
        /// <summary>
        /// Subclasses supply the counter; Animate assumes it already includes the amount being
        /// animated.
        /// </summary>
        protected virtual ReactiveProperty<int> currencyValue { get; }
        
        [Inject]
        void Init(RoomExpManager roomExpManager, GameManager gameManager, GlobalEventManager eventManager)
        {
            this.roomExpManager = roomExpManager;
            this.gameManager = gameManager;
            this.eventManager = eventManager;
            // The label's start position and the counter's default scale are cached once, so every
            // animation resets to them.
            animatedTextRect = animatedText.GetComponent<RectTransform>();
            animatedTextPosition = animatedTextRect.anchoredPosition;
            currencyDefaultScale = scaleCurrency.transform.localScale;
            Initialize();
        }

        protected virtual void Initialize()
        {

        }
        
        public void AnimateOne()
        {
            Animate(1);
        }

        public void Animate(int count)
        {
            addedCurrency = count;
            // Recovers the previous value from the new one, e.g. value 10 and count 3 shows x7
            // first and x10 after the label fades.
            int oldValue = currencyValue.Value;
            oldValue -= count;
                
            animatedText.gameObject.SetActive(true);
            // Positive counts get a plus sign; negative counts keep their minus, e.g. -2, and zero
            // shows 0.
            animatedText.text = count > 0 ? $"+{count}" : $"{count}";
            animatedText.DOFade(1, 0);
            
            // Killing the running sequence and resetting the label lets a new call restart cleanly
            // mid-animation.
            sequence?.Kill();
            animatedTextRect.anchoredPosition = animatedTextPosition;
            // The old value shows for 0.9 s before the label moves and fades over
            // animationDuration. The scale pulse spends half of scaleAnimationDuration going up
            // and half coming back.
            sequence = DOTween.Sequence()
                .AppendCallback(() => currencyCount.text = "x" + oldValue).AppendInterval(0.9f)
                .Append(animatedTextRect.DOLocalMoveY(moveYPosition, animationDuration).SetEase(movementEase))
                .Join(animatedText.DOFade(0.1f, animationDuration))
                .AppendCallback(() =>
                {
                    animatedText.DOFade(0,0);
                    animatedText.gameObject.SetActive(false);
                    glow.PlayGlowAnimation();
                })
                .AppendCallback(() => currencyCount.text = "x" + currencyValue.Value)
                .Append(scaleCurrency.DOScale(currencyScale, scaleAnimationDuration/2).SetEase(scaleEase))
                .Append(scaleCurrency.DOScale(currencyDefaultScale.x, scaleAnimationDuration/2).SetEase(scaleEase))
                .AppendCallback(()=>scaleCurrency.transform.localScale = currencyDefaultScale);
        }
        
        /// <summary>
        /// Stops pending callbacks from touching UI objects after this one is destroyed.
        /// </summary>
        private void OnDestroy()
        { 
            sequence?.Kill();
        }
    }
}
