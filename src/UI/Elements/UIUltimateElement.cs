/*
 * Shows one weapon ultimate's icon and cost, turns its outline on while selected, and forwards
 * select and deselect through subjects carrying this element. TryToBuy spends the cost from
 * GameManager.Exp and plays a pulse that hides the locker at its peak. Init must run first, since
 * TryToBuy reads Setting and the base scale captured there.
 */
using Architecture;
using DG.Tweening;
using UniRx;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using TMPro;

namespace UI.Elements
{
    public class UIUltimateElement : MonoBehaviour, ISelectHandler, IDeselectHandler
    {
        public Subject<UIUltimateElement> OnSelected = new Subject<UIUltimateElement>();
        public Subject<UIUltimateElement> OnDeSelected = new Subject<UIUltimateElement>();
        public Subject<UIUltimateElement> OnBought = new Subject<UIUltimateElement>();

        [SerializeField] private Image icon;
        [SerializeField] private Button button;
        [SerializeField] private Outline outline;
        [SerializeField] private GameObject locker;
        [SerializeField] private TextMeshProUGUI cost;
        [SerializeField] private float animationTime = 0.4f;
        [SerializeField] private float animationDelay = 0.3f;

        private Sequence sequence;
        private Vector3 scale;
        
        public WeaponUltimate Setting { get; private set; }

        public bool IsActive => button.interactable;
        
        public void Init(WeaponUltimate setting)
        {
            Setting = setting;
            
            icon.sprite = setting.Icon;
            cost.text = setting.Cost.ToString();

            scale = transform.localScale;
        }

        public void SetActive(bool isActive)
        {
            button.interactable = isActive; 
        }

        public void TryToBuy(GameManager gameManager)
        {
            // Equal values pass: Exp 50 and Cost 50 leave Exp at 0. IsActive is not checked here.
            if (gameManager.Exp.Value < Setting.Cost)
            {
                return;
            }

            gameManager.Exp.Value -= Setting.Cost;
            
            // Killing the running sequence and resetting the scale restarts the pulse from the
            // base size rather than from a mid-animation size.
            sequence?.Kill();
            transform.localScale = scale;
            
            // Grows to 1.4 times the base scale and back, each half taking animationTime (0.8 s in
            // total by default). SetUpdate(true) keeps the pulse running when Time.timeScale is 0.
            sequence = DOTween.Sequence()
                .Append(transform.DOScale(scale * 1.4f, animationTime)
                .SetEase(Ease.InSine)
                .OnComplete(() =>
                {
                    locker.gameObject.SetActive(false);
                }))
                .Append(transform.DOScale(scale,animationTime)
                .SetEase(Ease.OutSine))
                .SetUpdate(true);
        }

        public void OnSelect(BaseEventData eventData)
        {
            outline.enabled = true;
            OnSelected.OnNext(this);
        }

        public void OnDeselect(BaseEventData eventData)
        {
            outline.enabled = false;
            OnDeSelected.OnNext(this);
        }
    }
}
