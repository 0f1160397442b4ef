/*
 * Pooled tooltip view. When spawned with a PopUpSettings it parents and places itself, picks
 * explicit or localized header and body text, rebuilds its layout and positions the pointer arrow
 * before it becomes active. Close hides it and returns it to the given pool, and despawning stops
 * any running tweens.
 */
using Architecture;
using Custom;
using DG.Tweening;
using Lean.Localization;
using UnityEngine;
using TMPro;
using Zenject;
using UnityEngine.UI;

namespace UI.PopUp
{
    public class PopUp : MonoBehaviour, IPoolable<PopUpSettings>
    {
        [SerializeField] private TextMeshProUGUI headerText;
        [SerializeField] private TextMeshProUGUI mainText;
        [SerializeField] private RectTransform arrowTop;
        [SerializeField] private RectTransform arrowBottom;

        /// <summary>
        /// Pool type that PopUpOpener receives by injection to spawn and despawn pop-ups.
        /// </summary>
        public class Pool : MyMonoPool<PopUpSettings, PopUp>
        {
        }
        
        private RectTransform rectTransform;
        private Sequence openSequence;
        private Sequence closeSequence;
        
        void Awake()
        {
            rectTransform = GetComponent<RectTransform>();
            // Starts hidden and appears only once OnSpawned has filled it.
            gameObject.SetActive(false);
        }

        public void Close(Pool pool)
        {
            gameObject.SetActive(false);
            pool.Despawn(this);
        }
        
        public void OnSpawned(PopUpSettings settings)
        {
            // worldPositionStays false makes settings.position apply in the new parent's space.
            rectTransform.SetParent(settings.parent, false);
            rectTransform.pivot = settings.pivotPosition;
            rectTransform.anchoredPosition = settings.position;
            
            // Explicit text wins; an empty one falls back to the localization key.
            headerText.text = MyString.IsNullOrEmpty(settings.SettedHeaderText)
                ? LocalizationManager.GetText(settings.HeaderLocalizationKey)
                : settings.SettedHeaderText;
            mainText.text = MyString.IsNullOrEmpty(settings.SettedText)
                ? LocalizationManager.GetText(settings.MainLocalizationKey)
                : settings.SettedText;
                
            // Forces layout now, so the rect has its final size for the new text before it is
            // shown.
            LayoutRebuilder.ForceRebuildLayoutImmediate(transform as RectTransform);
            ShowArrow(settings);
            gameObject.SetActive(true);
        }

        private void ShowArrow(PopUpSettings settings)
        {
            // Arrows sit on the top (y 1) or bottom (y 0) edge at the pivot's x fraction, e.g.
            // pivot x 0.25 puts them a quarter across, offset by settings.position.x.
            arrowTop.anchorMax = new Vector2(settings.pivotPosition.x, 1);
            arrowTop.anchorMin = new Vector2(settings.pivotPosition.x, 1);
            arrowBottom.anchorMax = new Vector2(settings.pivotPosition.x, 0);
            arrowBottom.anchorMin = new Vector2(settings.pivotPosition.x, 0);

            arrowTop.pivot = new Vector2(settings.pivotPosition.x, arrowTop.pivot.y);
            arrowBottom.pivot = new Vector2(settings.pivotPosition.x, arrowBottom.pivot.y);
            
            arrowTop.anchoredPosition = new Vector2(settings.position.x, arrowTop.anchoredPosition.y);
            arrowBottom.anchoredPosition = new Vector2(settings.position.x, arrowBottom.anchoredPosition.y);

            // Only the arrow matching ArrowDirection shows; any other direction hides both.
            arrowTop.gameObject.SetActive(settings.ArrowDirection == PopupArrowDirection.Top);
            arrowBottom.gameObject.SetActive(settings.ArrowDirection == PopupArrowDirection.Bottom);
        }

        public void OnDespawned()
        {
            closeSequence?.Kill();
            openSequence?.Kill();
        }
    }
}
