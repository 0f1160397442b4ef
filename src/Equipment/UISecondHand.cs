/*
 * Drives the HUD slot for the one-handed off-hand item, accepting only bows and shields. Inventory
 * change events run RemoveEquipment and then SetEquipment, and the per-item bindings live in a
 * CompositeDisposable that is cleared on each accepted change. A Shield shows the shield hint and
 * any other accepted item with data shows the bow hint, whose last input action is rewritten to
 * match the current input device. Charges, cooldown progress and glow are bound only for a Bow,
 * and only when the player implements ISecondaryCooldownable. The disposable is released both on
 * destroy and through IDisposable.
 */
using System;
using System.Linq;
using Models;
using TMPro;
using UI.General;
using UI.PopUp;
using UniRx;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Equipment
{
    public class UISecondHand : UIEquipmentElement, ISelectHandler, IDeselectHandler, IPointerEnterHandler,
        IPointerExitHandler, IDisposable
    {
        [SerializeField] private ButtonHint bowHint;
        [SerializeField] private EquipInfoUi equipInfo;
        [SerializeField] private ButtonHint shieldHint;    
        
        /// <summary>
        /// Action names written into the last slot of the bow hint by UpdateBowSecondKey, picked by
        /// the current device type.
        /// </summary>
        [SerializeField] private string SecondKeyIfPc = "Attack";
        [SerializeField] private string SecondKeyIfGamepad = "AltAttack";

        [SerializeField] private TMP_Text timer;
        [SerializeField] private RectTransform cooldownLine;
        [SerializeField] private Image background;
        [SerializeField] private UiGlowFlash uiGlowFlash;


        /// <summary>
        /// Progress 0 puts the cooldown line at y = -95 and progress 1 at y = 5; for example, 0.25
        /// gives y = -70.
        /// </summary>
        private Vector2 cooldownLineStart = new(0f, -95f);
        private Vector2 cooldownLineEnd = new(0, 5f);

        private CompositeDisposable disposable = new();
        /// <summary>
        /// Assigned only when the player implements ISecondaryCooldownable, and only while a Bow is
        /// being set.
        /// </summary>
        private ISecondaryCooldownable cooldownable;

        public override void InitElement()
        {
            timer.gameObject.SetActive(false);
            
            // Each player state change refreshes the popup from the current secondary view,
            // without touching the hints or the icon.
            player.CurrentState.Subscribe(x =>
            {
                var weapon = playerInventory.SecondaryWeaponView.Value;

                if (weapon != null)
                {
                    equipInfo.SetUi(weapon);
                }
            }).AddTo(this);

            // Do runs before the mapping, so the popup shows the new accepted item before the
            // slot's own hints and icon change.
            playerInventory.OnEquipmentViewChanged.Where(_ => player.gameObject.activeInHierarchy)
                .Do(x =>
                {
                    // With no new view, for example on removal, the popup is left as it was.
                    if (x.Item2 == null) return;

                    if (IsAppropriate(x.Item2.Equipment))
                    {
                        equipInfo.SetUi(x.Item2);
                    }
                })
                .Select(equipmentPair => new
                {
                    oldEquipment =
                        equipmentPair.Item1 != null ? equipmentPair.Item1.EquipmentInfo : EquipmentInfo.Empty,
                    newEquipment =
                        equipmentPair.Item2 != null ? equipmentPair.Item2.EquipmentInfo : EquipmentInfo.Empty
                })
                .Subscribe(equipmentInfoPair =>
                {
                    // Remove runs before set because both clear the bindings and RemoveEquipment
                    // blanks the icon; reversed, swapping a bow for a shield would wipe the new
                    // icon.
                    RemoveEquipment(equipmentInfoPair.oldEquipment);
                    SetEquipment(equipmentInfoPair.newEquipment);
                }).AddTo(this);

            // A switch of input device rewrites the bow hint's key right away.
            player.PlayerInputManager.CurrentDeviceType.Subscribe(_ => { UpdateBowSecondKey(); }).AddTo(this);

            // The starting item comes from the current secondary view, as the change stream only
            // reports later swaps.
            var endEquipment = playerInventory.SecondaryWeaponView.Value == null
                ? EquipmentInfo.Empty
                : playerInventory.SecondaryWeaponView.Value.EquipmentInfo;

            if (playerInventory.SecondaryWeaponView.Value != null)
                equipInfo.SetUi(playerInventory.SecondaryWeaponView.Value);

            SetEquipment(endEquipment);

            // Runs even when SetEquipment returned early for an unaccepted item, so the hint
            // always matches the current device.
            UpdateBowSecondKey();        
        }

        private void Start()
        {
            equipInfo.SetUi(playerInventory.SecondaryWeaponView.Value);
        }

        private void RemoveEquipment(EquipmentInfo equipmentInfo)
        {
            if (!IsAppropriate(equipmentInfo.settings)) return;

            disposable.Clear();
            timer.gameObject.SetActive(false);
            // The glow object is hidden on removal; PlayGlowAnimation is bound again only for a
            // bow.
            uiGlowFlash.gameObject.SetActive(false);

            bowHint.gameObject.SetActive(false);
            shieldHint.gameObject.SetActive(false);

            SetImage(null);
        }

        private void SetEquipment(EquipmentInfo equipmentInfo)
        {
            var equipment = equipmentInfo.settings;

            if (!IsAppropriate(equipment)) return;

            disposable.Clear();

            timer.gameObject.SetActive(false);
            uiGlowFlash.gameObject.SetActive(false);

            // Hints are chosen only when the item carries data. The exact type comparison means
            // only a Shield itself, not a subtype, shows the shield hint.
            if (equipmentInfo.data != null)
            {
                var isShield = equipment.GetType() == typeof(Shield);

                bowHint.gameObject.SetActive(!isShield);
                shieldHint.gameObject.SetActive(isShield);
            }

            // Cooldown UI is bound for bows only, so a shield leaves the timer and glow hidden.
            if (equipmentInfo.settings is Bow)
            {
                if (player is ISecondaryCooldownable secondaryCooldownable) cooldownable = secondaryCooldownable;

                if (cooldownable != null)
                {
                    timer.gameObject.SetActive(true);
                    cooldownable.SecondaryShowGlow.Subscribe(_ => { uiGlowFlash.PlayGlowAnimation(); })
                        .AddTo(disposable);

                    cooldownable.SecondaryWeaponCharges.Where(_ => player.gameObject.activeInHierarchy)
                        .Subscribe(x => { timer.text = x.ToString(); }).AddTo(disposable);

                    cooldownable.SecondaryWeaponCooldown.Where(_ => player.gameObject.activeInHierarchy).Subscribe(x =>
                    {
                        // With no charges the background fill shows recharge progress; otherwise
                        // the line moves between the two anchored positions.
                        if (cooldownable.SecondaryWeaponCharges.Value == 0)
                        {
                            background.gameObject.SetActive(true);
                            cooldownLine.gameObject.SetActive(false);

                            background.fillAmount = x;
                        }
                        else
                        {
                            background.gameObject.SetActive(false);
                            cooldownLine.gameObject.SetActive(true);
                        
                            cooldownLine.anchoredPosition = Vector2.Lerp(cooldownLineStart, cooldownLineEnd, x);
                        }
                    }).AddTo(disposable);
                }
            }

            SetImage(equipment.UISprite);
            UpdateBowSecondKey();
        }

        public override void SetImage(Sprite icon)
        {
            image.SetAlpha(1f);
            base.SetImage(icon);
        }

        private void OnEnable()
        {
            if (playerInventory != null)
                equipInfo.SetUi(playerInventory.SecondaryWeaponView.Value);
        }

        public override void UpdateElement()
        {
            if (playerInventory != null)
                equipInfo.SetUi(playerInventory.SecondaryWeaponView.Value);
        }

        /// <summary>
        /// Accepts only a one-handed Bow or Shield; null or any other type makes RemoveEquipment
        /// and SetEquipment do nothing.
        /// </summary>
        private bool IsAppropriate(PlayerEquipment equipment)
        {
            if (equipment != null)
            {
                return equipment switch
                {
                    Bow {IsTwoHanded: false} => true,
                    Shield {IsTwoHanded: false} => true,
                    _ => false
                };
            }

            return false;
        }    
        
        /// <summary>
        /// Overwrites the last entry of the bow hint's action list: SecondKeyIfGamepad on a
        /// gamepad, SecondKeyIfPc on any other device. It then redraws the hint with the player's
        /// input. The list must hold at least one entry, because an empty list gives index -1.
        /// </summary>
        private void UpdateBowSecondKey()
        {
            var keys = bowHint.SelectedMultipleInputActions;
            var i = keys.Count - 1;

            if(player.PlayerInputManager.CurrentDeviceType.Value == PlayerInputManager.DeviceType.Gamepad)
            {
                keys[i] = SecondKeyIfGamepad;
            }
            else
            {
                keys[i] = SecondKeyIfPc;
            }

            bowHint.Refresh(player.PlayerInputManager.PlayerInput);
        }

        public void OnSelect(BaseEventData eventData)
        {
            // Ignored while disabled; the forced rebuild sizes the popup in the frame it opens.
            if (!enabled) return;
            equipInfo.OnOpenClose.OnNext(true);
            equipInfo.gameObject.SetActive(true);
            LayoutRebuilder.ForceRebuildLayoutImmediate(equipInfo.GetComponent<RectTransform>());
        }

        public void OnDeselect(BaseEventData eventData)
        {
            // Always closes, even while disabled.
            equipInfo.OnOpenClose.OnNext(false);
            equipInfo.gameObject.SetActive(false);
        }

        public void OnPointerEnter(PointerEventData eventData)
        {
            if (!enabled) return;
            equipInfo.OnOpenClose.OnNext(true);
            equipInfo.gameObject.SetActive(true);
            LayoutRebuilder.ForceRebuildLayoutImmediate(equipInfo.GetComponent<RectTransform>());
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            equipInfo.OnOpenClose.OnNext(false);
            equipInfo.gameObject.SetActive(false);
        }

        /// <summary>
        /// Releases the cooldown bindings at end of life; Dispose below does the same for callers
        /// that hold this component as IDisposable.
        /// </summary>
        private void OnDestroy()
        {
            disposable?.Dispose();
        }
        
        public void Dispose()
        {
            disposable?.Dispose();
        }
    }
}
