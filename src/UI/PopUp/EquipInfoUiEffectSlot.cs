/*
 * Fills one rune row of the equipment info panel, either for the slot's main effect or for one
 * extension type stacked on it. It sets the row's icon, level and description text.
 */
using System;
using Architecture;
using Effects.Base;
using Lean.Localization;
using Modifiers;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace UI.PopUp
{
    public class EquipInfoUiEffectSlot : MonoBehaviour
    {
        [SerializeField] private Image effectIcon;
        [SerializeField] private TextMeshProUGUI effectLvl;
        [SerializeField] private TextMeshProUGUI effectDescription;
        [SerializeField] private GameObject mainRune;
        [SerializeField, LeanTranslationName] private string causeLocalizationKey;
        
        public void InitExtension(ModifierSlot slot, Type extensionType, Sprite extensionIcon)
        {
            // Fetched with GetEffect(null, true), unlike InitMain's false. The shown level is this
            // type's ExtendsCount, which is also used to look up its info text.
            var data = slot.GetEffect(null, true);
            effectIcon.sprite = extensionIcon;
            var lvl = data.ExtendsCount(extensionType, false);
            effectLvl.text = lvl.ToString();
            var info = data.GetExtensionInfo(extensionType, lvl);
            effectDescription.text = info.Info + " " + info.TextValue;
        }

        public void InitMain(PlayerEquipmentView equip, ModifierSlot slot, Sprite runeIcon)
        {
            var data = slot.GetEffect(null, false);
            effectIcon.sprite = runeIcon;
            effectLvl.text = data.BaseData.Level.ToString();
            // The info is looked up through the effect's own type at its data level. The text is
            // prefixed with the equipment name and a localized cause word, and the main-rune
            // marker is shown.
            var info = data.GetExtensionInfo(data.GetType(), data.Data.Level);
            effectDescription.text = equip.Equipment.Name + " " + LocalizationManager.GetText(causeLocalizationKey) + " " + info.Info + " " + info.TextValue;
            mainRune.SetActive(true);
        }
    }
}
