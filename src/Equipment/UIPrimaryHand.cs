/*
 * Drives the HUD slot for a one-handed main weapon. It listens to the inventory's equipment
 * changes and to player state, then shows the weapon's icon and info popup. It switches between
 * the normal hint and a shield attack hint that appears only on a gamepad. When the player
 * implements IPrimaryCooldownable, it binds charge count, cooldown progress and a glow flash to
 * the slot; these bindings live in one CompositeDisposable that is cleared whenever accepted
 * equipment is removed or set. InitElement reads player and playerInventory at once, so both must
 * be assigned before it runs, and selection or pointer hover opens and closes the info popup.
 */
using Models;
using TMPro;
using UI.General;
using UI.PopUp;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Equipment
{
    public class UIPrimaryHand : UIEquipmentElement, ISelectHandler, IDeselectHandler, IPointerEnterHandler,
        IPointerExitHandler
    {
        [SerializeField] private GameObject primaryHint;
        [SerializeField] private GameObject shieldAttackHint;

        [SerializeField] private EquipInfoUi equipInfo;

        [SerializeField] private Button button;
        [SerializeField] private Transform artifacts;
        [SerializeField] private Selectable moreArtifacts;

        [SerializeField] private RectTransform cooldownLine;
        [SerializeField] private Image background;
        [SerializeField] private TMP_Text timer;
        [SerializeField] private UiGlowFlash uiGlowFlash;

        /// <summary>
        /// Anchored positions the cooldown line moves between: progress 0 puts it at y = -95,
        /// progress 1 at y = 5.
        /// </summary>
        private Vector2 cooldownLineStart = new(0f, -95f);
        private Vector2 cooldownLineEnd = new(0, 5f);

        /// <summary>
        /// Holds only the current weapon's cooldown bindings, so clearing it detaches the slot from
        /// the old weapon while the subscriptions tied to this component through AddTo(this) keep
        /// running.
        /// </summary>
        private CompositeDisposable disposable = new();
        /// <summary>
        /// Assigned only when the player implements IPrimaryCooldownable; once set it is never
        /// reset to null by later equipment changes.
        /// </summary>
        private IPrimaryCooldownable cooldownable;

        public override void InitElement()
        {
            player.CurrentState.Subscribe(x =>
            {
                // An attack state entered straight from the shield state still counts as shield
                // use, so the shield attack hint stays up during that attack.
                bool isFlyingShield = x is AttackStatePlayer &&
                                      player.StateMachine.previousState.Value is ShieldStatePlayer;

                // The swap to the shield attack hint happens only on a gamepad; on any other
                // device condition is false and the primary hint follows whether a weapon with
                // equipment is held.
                bool condition = (x is ShieldStatePlayer || isFlyingShield)
                                 && player.PlayerInputManager.CurrentDeviceType.Value ==
                                 PlayerInputManager.DeviceType.Gamepad;

                var weapon = playerInventory.PrimaryWeaponView.Value;
                primaryHint.SetActive(weapon != null && weapon.Equipment != null && !condition);

                if (weapon != null)
                {
                    equipInfo.SetUi(weapon);
                }

                shieldAttackHint.SetActive(condition);
            }).AddTo(this);

            // One event carries the old and the new view, and changes are skipped while the player
            // object is inactive. Null views are mapped to EquipmentInfo.Empty so the handlers
            // always get a value.
            playerInventory.OnEquipmentViewChanged
                .Where(_ => player.gameObject.activeInHierarchy)
                .Select(equipmentPair => new
                {
                    oldEquipment =
                        equipmentPair.Item1 != null ? equipmentPair.Item1.EquipmentInfo : EquipmentInfo.Empty,
                    newEquipment =
                        equipmentPair.Item2 != null ? equipmentPair.Item2.EquipmentInfo : EquipmentInfo.Empty
                })
                .Subscribe(equipmentInfoPair =>
                {
                    // Removal must run before setting, because both clear the cooldown bindings
                    // and RemoveEquipment blanks the icon; reversed, swapping one accepted weapon
                    // for another would wipe the new icon and its bindings.
                    RemoveEquipment(equipmentInfoPair.oldEquipment);
                    SetEquipment(equipmentInfoPair.newEquipment);
                }).AddTo(this);

            // Applies the weapon already held at init time, since the change stream only reports
            // later swaps.
            var endEquipment = playerInventory.PrimaryWeaponView.Value == null
                ? EquipmentInfo.Empty
                : playerInventory.PrimaryWeaponView.Value.EquipmentInfo;
            SetEquipment(endEquipment);
        }

        private void Start()
        {
            equipInfo.SetUi(playerInventory.PrimaryWeaponView.Value);

            // Recomputes the button's left neighbour whenever artifact icons are added or removed.
            // The overflow selectable wins while it is active; otherwise the first artifact child
            // is used; with no children the navigation is left unchanged.
            artifacts.OnTransformChildrenChangedAsObservable().Subscribe(_ =>
            {
                var nav = button.navigation;
                if (moreArtifacts.gameObject.activeInHierarchy)
                {
                    nav.selectOnLeft = moreArtifacts;
                    button.navigation = nav;
                    return;
                }

                if (artifacts.childCount <= 0) return;

                // GetComponent returns null when the first child has no Selectable, which leaves
                // selectOnLeft empty.
                var selectable = artifacts.GetChild(0).GetComponent<Selectable>();
                nav.selectOnLeft = selectable;
                button.navigation = nav;
            }).AddTo(this);

            // The same rule is applied once at start, because the children observable only fires
            // on later changes.
            var asd = button.navigation;
            if (moreArtifacts.gameObject.activeInHierarchy)
            {
                asd.selectOnLeft = moreArtifacts;
                button.navigation = asd;
                return;
            }

            if (artifacts.childCount <= 0) return;

            var asdasd = artifacts.GetChild(0).GetComponent<Selectable>();
            asd.selectOnLeft = asdasd;
            button.navigation = asd;
        }

        private void OnEnable()
        {
            // The null check skips the refresh while playerInventory is not yet assigned.
            if (playerInventory != null)
                equipInfo.SetUi(playerInventory.PrimaryWeaponView.Value);
        }

        public override void UpdateElement()
        {
            if (playerInventory != null)
                equipInfo.SetUi(playerInventory.PrimaryWeaponView.Value);
        }

        private void RemoveEquipment(EquipmentInfo equipmentInfo)
        {
            // Equipment this slot does not display is ignored, so a change in the other hand
            // leaves this slot untouched.
            if (!IsAppropriate(equipmentInfo.settings)) return;

            primaryHint.SetActive(false);
            shieldAttackHint.SetActive(false);

            SetImage(null);
            disposable.Clear();
        }

        private void SetEquipment(EquipmentInfo equipmentInfo)
        {
            if (!IsAppropriate(equipmentInfo.settings)) return;

            // The timer is hidden first and only shown again below when a cooldown source exists.
            primaryHint.SetActive(true);
            timer.gameObject.SetActive(false);

            // Dropping the previous bindings before adding new ones keeps a re-equip from stacking
            // duplicate subscriptions.
            disposable.Clear();
            if (player is IPrimaryCooldownable primaryCooldownable) cooldownable = primaryCooldownable;

            if (cooldownable != null)
            {
                timer.gameObject.SetActive(true);

                cooldownable.PrimaryShowGlow.Subscribe(_ => { uiGlowFlash.PlayGlowAnimation(); }).AddTo(disposable);
                cooldownable.PrimaryWeaponCharges.Where(_ => player.gameObject.activeInHierarchy)
                    .Subscribe(x => { timer.text = x.ToString(); }).AddTo(disposable);

                // With no charges left the background fill shows recharge progress; with at least
                // one charge the thin line moves instead, e.g. x = 0.5 gives
                // Lerp((0,-95),(0,5),0.5) = (0,-45).
                cooldownable.PrimaryWeaponCooldown.Where(_ => player.gameObject.activeInHierarchy).Subscribe(x =>
                {
                    if (cooldownable.PrimaryWeaponCharges.Value == 0)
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

            SetImage(equipmentInfo.settings.UISprite);
            // The popup reads the inventory's current primary view rather than the info passed in.
            equipInfo.SetUi(playerInventory.PrimaryWeaponView.Value);
        }

        public override void SetImage(Sprite icon)
        {
            base.SetImage(icon);
            // Alpha is forced to full after the base call, so the icon is opaque whatever the base
            // left it at.
            image.SetAlpha(1f);
        }

        /// <summary>
        /// Accepts only a one-handed Weapon or BowWeapon; null or any other type returns false,
        /// which makes RemoveEquipment and SetEquipment return without doing anything.
        /// </summary>
        private bool IsAppropriate(PlayerEquipment equipment)
        {
            if (equipment != null)
            {
                return equipment switch
                {
                    Weapon {IsTwoHanded: false} => true,
                    BowWeapon {IsTwoHanded: false} => true,
                    _ => false
                };
            }

            return false;
        }

        public void OnSelect(BaseEventData eventData)
        {
            // Ignored while the component is disabled; the forced rebuild gives the popup its
            // correct layout in the same frame it opens.
            if (!enabled) return;
            equipInfo.OnOpenClose.OnNext(true);
            equipInfo.gameObject.SetActive(true);
            LayoutRebuilder.ForceRebuildLayoutImmediate(equipInfo.GetComponent<RectTransform>());
        }

        public void OnDeselect(BaseEventData eventData)
        {
            // Closes unconditionally, even while disabled, so a popup opened earlier cannot stay
            // open.
            equipInfo.OnOpenClose.OnNext(false);
            equipInfo.gameObject.SetActive(false);
        }

        public void OnPointerEnter(PointerEventData eventData)
        {
            // Mouse hover mirrors selection, so both input paths open the same popup.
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
    }
}
