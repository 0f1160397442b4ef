/*
 * Shows the player's weapon ultimate in the HUD: its icon, a radial cooldown fill, a countdown
 * number and an info panel that opens on selection or hover. InitElement passes the current
 * ultimate to ShowUltimate. ShowUltimate hides the view when there is none; otherwise it
 * subscribes to the cooldown stream, and each value, while the object is active in the hierarchy,
 * updates the fill, the timer and possibly a glow. That subscription is held in
 * cooldownDisposable, which is disposed before re-subscribing and on destroy. The selection and
 * pointer handlers mirror each other, pushing true or false into the panel's OnOpenClose before
 * toggling it.
 */
using System;
using UI.PopUp;
using UniRx;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Object = UnityEngine.Object;
using ScrObj.PlayerEquipments.DamagingEquipments;

namespace Equipment
{
    public class UIUltimate : UIEquipmentElement, ISelectHandler, IDeselectHandler, IPointerEnterHandler,
        IPointerExitHandler
    {
        [SerializeField] private Image background;
        [SerializeField] private TMPro.TextMeshProUGUI timer;
        [SerializeField] private EquipInfoUi ultimateInfo;

        /// <summary>
        /// Mirrors the icon's enabled flag, which EnableView sets, so the glow and the timer stay
        /// off while no ultimate is shown.
        /// </summary>
        private bool IsShowing => image.enabled;
        [SerializeField] protected GameObject buttonHint;
        [SerializeField] private UiGlowFlash uiGlowFlash;
        /// <summary>
        /// The active cooldown subscription.
        /// </summary>
        private IDisposable cooldownDisposable;

        private void OnDestroy()
        {
            cooldownDisposable?.Dispose();
        }

        public override void InitElement()
        {
            ShowUltimate(player.UltimateManager.WeaponUltimate, false);
        }
        
        private void Start()
        {
            ultimateInfo.SetUi(player.UltimateManager.WeaponUltimate, player);
        }

        private void OnEnable()
        {
            // When player is still null on this enable, the panel is left for Start to fill.
            if (player != null)
            {
                ultimateInfo.SetUi(player.UltimateManager.WeaponUltimate, player);
            }
        }

        private void ShowUltimate(WeaponUltimate ultimate, bool needGlow)
        {
            if (ultimate == null)
            {
                EnableView(false);
                return;
            }
            // Drops the previous subscription so repeated calls do not stack handlers on the same
            // stream.
            cooldownDisposable?.Dispose();
            ultimateInfo.SetUi(ultimate, player);
            EnableView(true);
            // The lambda captures this local, so any emission during Subscribe sees needGlow, and
            // every later one sees true once it is set after Subscribe.
            bool playGlow = needGlow;
            SetImage(ultimate.Icon);
            cooldownDisposable =
                player.UltimateManager.Cooldown.ObservableValue.Where(_ => gameObject.activeInHierarchy).Subscribe(x =>
            {
                float maxValue = player.UltimateManager.Cooldown.MaxValue.Value;
                // Fill fraction of the cooldown, e.g. x 3 with MaxValue 10 gives 0.3.
                float endValue = x / maxValue;
                background.fillAmount = endValue;
                if (player.UltimateManager.IsAvailable && playGlow && IsShowing)
                {
                    uiGlowFlash.PlayGlowAnimation();
                }

                // The timer hides below a 1% fill, e.g. x 0.05 of 10 gives 0.005, so a
                // near-finished cooldown shows no number.
                timer.gameObject.SetActive(IsShowing && endValue >= 0.01f);
                // Rounds up, so 2.1 remaining seconds reads "3"; invariant culture keeps the
                // digits culture-independent.
                timer.text = Mathf.Ceil(x).ToString(
                    System.Globalization.CultureInfo.InvariantCulture);

            });
            playGlow = true;
        }

        private void EnableView(bool status)
        {
            image.enabled = status;
            buttonHint.SetActive(status);
            timer.gameObject.SetActive(status);
            background.enabled = status;
        }

        private string GetTimerText(float cooldown, float maxCooldown, WeaponUltimate ultimate)
        {
            string timerText = "";
            if (ultimate.GetType() == typeof(RotateUltimate))
                timerText = Mathf.Round(cooldown).ToString();
            else
                timerText = (Mathf.Round(maxCooldown - cooldown) + 1).ToString() + "c";
            return timerText;
        }

        public void OnSelect(BaseEventData eventData)
        {
            if (enabled)
            {
                ultimateInfo.OnOpenClose.OnNext(true);
                ultimateInfo.gameObject.SetActive(true);
                
                
                // Forces the layout to recompute in the same frame the panel turns on, so its size
                // is correct at once.
                LayoutRebuilder.ForceRebuildLayoutImmediate(ultimateInfo.GetComponent<RectTransform>());
            }
        }

        public void OnDeselect(BaseEventData eventData)
        {
            // Unlike OnSelect, closing does not check enabled.
            ultimateInfo.OnOpenClose.OnNext(false);
            ultimateInfo.gameObject.SetActive(false);
        }

        public void OnPointerEnter(PointerEventData eventData)
        {
            if (enabled)
            {
                ultimateInfo.OnOpenClose.OnNext(true);
                ultimateInfo.gameObject.SetActive(true);
                LayoutRebuilder.ForceRebuildLayoutImmediate(ultimateInfo.GetComponent<RectTransform>());
            }
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            ultimateInfo.OnOpenClose.OnNext(false);
            ultimateInfo.gameObject.SetActive(false);
        }
    }
}
