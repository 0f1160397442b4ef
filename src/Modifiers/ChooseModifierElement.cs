/*
 * Builds one row of the rune-choice list for a single piece of equipment and works out what the
 * offered rune would do to that equipment's modifier slot. SetModifier must run first: it stores
 * the equipment, effect data and factory, fills the header and rune icons, then fills the slot
 * name, the extension info and the damage preview. The damage preview picks one of four cases:
 * upgrade the main effect, raise an existing extension, add a new extension, or set a first effect
 * on an empty slot. Apply only hands this row's slot to the owning window as its selection.
 */
using System.Linq;
using Architecture;
using Effects.Base;
using Lean.Localization;
using ScrObj;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Modifiers
{
    public class ChooseModifierElement : MonoBehaviour
    {
        [SerializeField] private Image modifiableIcon;
        [SerializeField] private TMP_Text modifiableName;

        [SerializeField] private RuneUIView mainRune;
        [SerializeField] private RuneUIView newRune;
        [SerializeField] private GameObject noRune;

        [SerializeField] private TMP_Text extensionInfoText;
        [SerializeField] private TMP_Text slotInfoText;
        [SerializeField] private TMP_Text primaryDamageText;
        [SerializeField] private TMP_Text actionText;
        [SerializeField] private TMP_Text actionSecondText;

        [SerializeField] private Color weaponCauseTypeColor;
        
        [SerializeField, LeanTranslationName] private string causeKey;
        [SerializeField, LeanTranslationName] private string levelKey;
        [SerializeField, LeanTranslationName] private string setRuneKey;
        [SerializeField, LeanTranslationName] private string addRuneKey;
        [SerializeField, LeanTranslationName] private string upgradeKey;

        [Inject] private RuneSettings runeSettings;

        /// <summary>
        /// Read straight from the equipment, so it follows whatever slot the equipment holds now.
        /// </summary>
        public ModifierSlot AssignedSlot => equip.Slot;

        private ChooseModifierWindow window;
        private EffectFactory effectFactory;
        private Effect.Data effectData;

        private PlayerEquipmentView equip;

        /// <summary>
        /// Filled from effectData.Type in SetModifier and used by the helper methods, so they are
        /// only valid after that call gets past the null check.
        /// </summary>
        private System.Type dataType;
        private string dataTypeName;

        /// <summary>
        /// The later steps use equip.Slot without a null check, so the equipment must have a slot;
        /// the window only builds rows for such equipment.
        /// </summary>
        public void SetModifier(PlayerEquipmentView equip, Effect.Data effectData, RuneSettings.RuneData runeData, EffectFactory effectFactory, 
            ChooseModifierWindow window)
        {
            this.equip = equip;
            this.effectData = effectData;
            this.effectFactory = effectFactory;
            this.window = window;

            // True when a slot exists. It guards the main-rune lookup, which also needs an effect
            // key.
            bool empty = equip.Slot != null;

            modifiableName.text = $"{equip.EquipmentInfo.settings.Name} {equip.Level} {LocalizationManager.GetText(levelKey)}";
            modifiableIcon.sprite = equip.EquipmentInfo.settings.UISprite;
            modifiableIcon.preserveAspect = true;

            if (empty && equip.Slot.EffectKey != null) // Main Rune
            {
                // First throws if no rune setting matches the slot's effect type, so every effect
                // that can sit in a slot needs a RuneSettings entry.
                RuneSettings.RuneData data = runeSettings.runeSettings.First(x => x.EffectType.Type == equip.Slot.EffectKey);
                int level = this.equip.Slot.GetEffectLevel(equip.Slot.EffectKey);
                mainRune.SetRune(data.EffectIcon, data.Key, level);
            }
            else
            {
                noRune.SetActive(true);
                mainRune.gameObject.SetActive(false);
            }

            // If the type name cannot be resolved, the method returns here and the new-rune icon,
            // the texts and the damage preview are not filled.
            dataType = System.Type.GetType(effectData.Type);
            if (dataType == null)
                return;
            dataTypeName = dataType.Name;

            // The new rune shows the level the effect would reach: a type already at level 2 in
            // this slot shows 3, and an absent type (level 0) shows 1.
            int newLevel = this.equip.Slot.GetEffectLevel(dataType) + 1;
            newRune.SetRune(runeData.EffectIcon, runeData.Key, newLevel);

            extensionInfoText.text = InitSlotInfoText();
            slotInfoText.text = InitSlotNameText();

            InitDamages();
        }

        /// <summary>
        /// Two colored names joined by " + " when the offered effect differs from the slot's main
        /// effect. Otherwise, including when the types match, it reads equipment name, cause text,
        /// effect name.
        /// </summary>
        private string InitSlotNameText()
        {
            // The main effect's key is a System.Type and effectData.Type is a string, so they are
            // compared through ToString.
            if (equip.Slot.EffectKey != null && effectData.Type != equip.Slot.EffectKey.ToString())
            {
                ExtendableEffect mainEffect = (ExtendableEffect)effectFactory.Create(equip.Slot.EffectKey, 1);
                ExtendableEffect secondEffect = (ExtendableEffect)effectFactory.Create(effectData, null, 1);
                
                string mainColor = ColorUtility.ToHtmlStringRGB(mainEffect.AssociatedColors.Ui);
                string secondColor = ColorUtility.ToHtmlStringRGB(secondEffect.AssociatedColors.Ui);
                
                var mainKey = equip.Slot.GetEffect().Data.LocalizationKey;
                var secondKey = effectFactory.Create(effectData).BaseData.LocalizationKey;
                
                return $"<color=#{mainColor}>{LocalizationManager.GetText(mainKey)}</color> + <color=#{secondColor}>{LocalizationManager.GetText(secondKey)}</color>";
            }

            // Reached for an empty slot or when the offered effect is the main effect. It colors
            // the equipment name with the slot's own color.
            ExtendableEffect effect = (ExtendableEffect)effectFactory.Create(effectData, null, 1);
            string colorFirst = ColorUtility.ToHtmlStringRGB(effect.AssociatedColors.Ui);
            string colorSecond = ColorUtility.ToHtmlStringRGB(equip.Slot.Settings.color);
            string localizationKey = effect.Data.LocalizationKey;
            return
                $"<color=#{colorSecond}>{equip.Equipment.Name}</color> {LocalizationManager.GetText(causeKey)} <color=#{colorFirst}>{LocalizationManager.GetText(localizationKey)}</color>";
        }

        /// <summary>
        /// Asks for level-1 extension info for the offered type, from the slot's main effect if
        /// there is one, or otherwise from a fresh instance of the offered effect.
        /// </summary>
        private string InitSlotInfoText()
        {
            if (equip.Slot.EffectKey != null)
                return equip.Slot.GetEffect().GetExtensionInfo(dataType, 1).Info;
            return ((ExtendableEffect)effectFactory.Create(effectData)).GetExtensionInfo(dataType, 1).Info;
        }

        /// <summary>
        /// Also sets the action label to upgrade, add or set, to match the damage case chosen.
        /// </summary>
        private void InitDamages()
        {
            if (equip.Slot.EffectKey != null)
            {
                ExtendableEffect effect = equip.Slot.GetEffect();

                // The types are compared by short Name, not full type, to detect an upgrade of the
                // main effect.
                if (dataTypeName == equip.Slot.EffectKey.Name) // upgrade first
                {
                    int level = equip.Slot.GetEffectLevel(equip.Slot.EffectKey);
                    ExtendableEffect.ExtensionInfo info = effect.GetExtensionInfo(equip.Slot.EffectKey, level);
                    // The increment is written into the info's Value so its TextValue shows the
                    // per-upgrade gain rather than the level total.
                    info.Value = effect.BaseData.IncrementValue;
                    primaryDamageText.text =
                        $"{effect.BaseData.TextValue} <color=#1EE41A>+ {info.TextValue}</color>";
                        SetAction(upgradeKey);
                        return;
                    
                }

                int effectLevel = equip.Slot.GetEffectLevel(dataType);

                // The type is already an extension here, so the preview shows the gain to the next
                // level. For example, a current value of 10 and a next-level value of 15 show "10
                // + 5".
                if (effectLevel > 0)
                {
                    float currentValue = effect.GetExtensionInfo(dataType, effectLevel).Value;
                    ExtendableEffect.ExtensionInfo info = effect.GetExtensionInfo(dataType, effectLevel + 1);
                    info.Value -= currentValue;
                    primaryDamageText.text = $"{effect.GetExtensionInfo(dataType, effectLevel).TextValue} <color=#1EE41A>+ {info.TextValue}</color>";
                    SetAction(upgradeKey);
                    return;
                }
                
                // A new extension shows only its level-1 value.
                primaryDamageText.text = $"<color=#1EE41A>{effect.GetExtensionInfo(dataType, 1).TextValue}</color>";
                SetAction(addRuneKey);
            }
            else
            {
                // There is no main effect, so a level-1 effect is built and given the slot's
                // coefficient so the preview matches what this slot would deal.
                Effect effect = effectFactory.Create(effectData, null, 1);
                effect.BaseData.Coefficient = equip.Slot.Settings.Coefficient;
                primaryDamageText.text = $"<color=#1EE41A>{effect.BaseData.TextValue}</color>";
                SetAction(setRuneKey);
            }
        }

        private void SetAction(string key)
        {
            actionText.text = LocalizationManager.GetText(key);
            actionSecondText.text = LocalizationManager.GetText(key);
        }

        /// <summary>
        /// Only records the choice. The presenter reads SelectedSlot and applies the rune.
        /// </summary>
        public void Apply()
        {
            window.SelectedSlot = AssignedSlot;
        }
    }
}
