/*
 * Shows a two-handed melee Weapon in the primary slot, using its FrontSprite both as the opaque
 * main icon and as a half-transparent second image. Inventory change events run RemoveEquipment
 * and then SetEquipment, each filtered by IsAppropriate, so other equipment leaves the slot alone.
 * Setting a weapon turns on the primary hint and turns off every secondary hint. The first item is
 * read from the inventory's secondary view.
 */
using Models;
using UI.General;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace Equipment
{
    public class UITwoHandedPrimaryHand : UIEquipmentElement
    {
        [SerializeField] private GameObject primaryHint;
        [SerializeField] private GameObject[] secondaryHints;
        [SerializeField] protected Image additionalImage;

        /// <summary>
        /// Alpha for the overlay image, which repeats the main sprite at half opacity.
        /// </summary>
        private const float AdditionalImageAlpha = 0.5f;

        public override void InitElement()
        {
            playerInventory.OnEquipmentViewChanged.Where(_ => player.gameObject.activeInHierarchy)
                .Select(equipmentPair => new
                {
                    oldEquipment =
                        equipmentPair.Item1 != null ? equipmentPair.Item1.EquipmentInfo : EquipmentInfo.Empty,
                    newEquipment =
                        equipmentPair.Item2 != null ? equipmentPair.Item2.EquipmentInfo : EquipmentInfo.Empty
                })
                .Subscribe(equipmentInfoPair =>
                {
                    // Removal runs first, so replacing one two-handed weapon with another still
                    // ends with the new icon shown.
                    RemoveEquipment(equipmentInfoPair.oldEquipment);
                    SetEquipment(equipmentInfoPair.newEquipment);
                }).AddTo(this);

            var endEquipment = playerInventory.SecondaryWeaponView.Value == null
                ? EquipmentInfo.Empty
                : playerInventory.SecondaryWeaponView.Value.EquipmentInfo;
            SetEquipment(endEquipment);
        }

        private void RemoveEquipment(EquipmentInfo equipmentInfo)
        {
            if (!IsAppropriate(equipmentInfo.settings)) return;

            primaryHint.SetActive(false);

            SetImage(null);
        }

        private void SetEquipment(EquipmentInfo equipmentInfo)
        {
            if (!IsAppropriate(equipmentInfo.settings)) return;

            primaryHint.SetActive(true);

            // Every secondary hint is turned off while a two-handed weapon is shown in this slot.
            secondaryHints.ForEach(secondaryHint => { secondaryHint.SetActive(false); });

            SetImage(equipmentInfo.settings.FrontSprite);
        }

        public override void SetImage(Sprite sprite)
        {
            base.SetImage(sprite);

            image.SetAlpha(1f);

            // A null sprite, as RemoveEquipment passes, disables the overlay; otherwise the
            // overlay shows the same sprite at alpha 0.5.
            bool isEmpty = sprite == null;

            additionalImage.enabled = !isEmpty;
            additionalImage.sprite = sprite;
            additionalImage.SetAlpha(AdditionalImageAlpha);
        }

        private bool IsAppropriate(PlayerEquipment equipment)
        {
            // Only a Weapon with IsTwoHanded true is accepted; one-handed weapons are taken by
            // UIPrimaryHand.
            return equipment != null && equipment is Weapon {IsTwoHanded: true};
        }
    }
}
