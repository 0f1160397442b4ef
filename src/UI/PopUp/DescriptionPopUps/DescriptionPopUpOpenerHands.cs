/*
 * Builds the pop-up text for one hand's equipment. It picks the primary or secondary weapon view,
 * and any equipped two-handed weapon takes priority over that choice. The header shows the name
 * and level, and the body holds a damage or defence line followed by rune effect and perk lines.
 * With no equipment it restores the settings held since injection and opens with those.
 */
using System.Linq;
using Effects.Base;
using Managers;
using TMPro;
using UI.PopUp;
using UnityEngine;
using Zenject;

namespace UI.PopUp.DescriptionPopUps
{
    public class DescriptionPopUpOpenerHands : PopUpOpener
    {
        [SerializeField] private bool isPrimary;

        protected PlayersManager playersManager;
        private EffectFactory effectFactory;

        /// <summary>
        /// Reference taken at injection and put back on an empty hand, since Open writes header and
        /// text into popUpSettings.
        /// </summary>
        private PopUpSettings defaultSettings;

        private const string damage = "Урон {0}";
        private const string defence = "Защита {0}";
        private const string perk = "{0}";
        private const string slotWithEffectInfo = "<color=orange>{0}</color> Накладывает <color=#46ebeb>{1}</color> {2} ед";
        private const string combinedInfo = "{0}\n{1}";
        
        public bool IsPrimary => isPrimary;

        [Inject]
        private void Init(PlayersManager playersManager, EffectFactory effectFactory)
        {
            this.playersManager = playersManager;
            this.effectFactory = effectFactory;
            defaultSettings = popUpSettings;
        }

        public override void Open()
        {
            var inventory = playersManager.Player.Inventory;
            var equip = isPrimary ? inventory.PrimaryWeaponView.Value : inventory.SecondaryWeaponView.Value;
            // A two-handed weapon overrides the hand choice, so the primary and secondary openers
            // show the same weapon.
            var twoHandedWeapon =
                inventory.ActiveEquipmentViews.FirstOrDefault(x => x.Equipment.IsTwoHanded);
            if (twoHandedWeapon != null)
            {
                equip = twoHandedWeapon;
            }

            if (equip == null)
            {
                popUpSettings = defaultSettings;
                base.Open();
                return;
            }
            
            var valuesText = "";
            var infoText = "";
            popUpSettings.SettedHeaderText = equip.Equipment.Name + " " + equip.Level.ToString() + " lvl";
            switch (equip.Equipment)
            {
                case DamagingEquipment damagingEquipment:
                {
                    // Damage grows by a fraction per level above 1: Damage 10 with
                    // DamageModPerLevel 0.1 at level 3 gives 10 + 10 × 0.2 = 12, and the int cast
                    // truncates.
                    var infoModPerLevel = (equip.Level - 1) * damagingEquipment.DamageModPerLevel;
                    var infoDamage = (damagingEquipment.Damage + damagingEquipment.Damage * infoModPerLevel);
                    valuesText = string.Format(damage, (int)infoDamage);
                    break;
                }
                case Shield shield:
                {
                    // Defence grows additively: Defence 5 with DefenceValuePerLevel 2 at level 3
                    // gives 5 + 4 = 9.
                    var infoBlockModPerLevel = (equip.Level - 1) * shield.DefenceValuePerLevel;
                    var infoBlock = shield.Defence + infoBlockModPerLevel;
                    valuesText = string.Format(defence, (int)infoBlock);
                    break;
                }
            }

            if (equip.Slot != null && equip.Slot.EffectKey != null)
            {
                var slot = equip.Slot;
                var alpha = slot.Settings.Coefficient;
                var effect = effectFactory.Create(slot.EffectKey, slot.EffectLevel);
                // The amount is the effect's base value scaled by the slot coefficient, e.g. 8 ×
                // 1.5 = 12, truncated to int.
                infoText = string.Format(slotWithEffectInfo, slot.Settings.Name, slot.EffectKey, (int)(effect.BaseData.Value * alpha));
            }
            if (equip.Perk != null)
            {
                var perkText = string.Format(perk, equip.Perk.GetDescription());
                // The perk line stands alone when there is no slot line; otherwise it goes on a
                // new line after it.
                infoText = string.IsNullOrEmpty(infoText) ? perkText : string.Format(combinedInfo, infoText, perkText);
            }

            // Values line first, then the info lines below it.
            popUpSettings.SettedText = string.Format(combinedInfo, valuesText, infoText);
            base.Open();
        }
    }
}
