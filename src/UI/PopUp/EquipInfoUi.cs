/*
 * Fills an info panel for either a piece of player equipment or a weapon ultimate. The equipment
 * path resets the background and shows the name and level, a rounded damage or block value from
 * localized formats, and an optional perk with its icon. It rebuilds rune rows only when the slot
 * carries an effect, and only then switches to the effect background. The ultimate path builds one
 * stat row per upgrade and adds each upgrade's additional values onto the rows whose ids it names.
 * It writes the totals to the rows only after that.
 */
using System;
using System.Collections.Generic;
using ScrObj;
using Architecture;
using UI.Elements;
using Lean.Localization;
using TMPro;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using Zenject;
using System.Linq;

namespace UI.PopUp 
{
    public class EquipInfoUi : MonoBehaviour, ISold
    {
        [SerializeField] private TextMeshProUGUI nameText;
        [SerializeField] private TextMeshProUGUI damageText;
        [SerializeField] private Transform priceParent;
        [SerializeField] private GameObject perkInfo;
        [SerializeField] private TextMeshProUGUI perkInfoText;
        [SerializeField] private GameObject effectsInfo;
        [SerializeField] private EquipInfoUiEffectSlot slotPrefab;
        [SerializeField, LeanTranslationName] private string damageKey;
        [SerializeField, LeanTranslationName] private string blockKey;
        [SerializeField] private Image background;
        [SerializeField] private Sprite emptyEffectSprite;
        [SerializeField] private Sprite hasEffectSprite;
        [SerializeField] private UpgradeUltimateElementInfoElement infoElement;
        [SerializeField] private GameObject ultimateStats; 
        [SerializeField] private Image perkIcon;

        /// <summary>
        /// Upgrade ids containing this text have their values multiplied by the player's current
        /// speed.
        /// </summary>
        private const string MovementId = "Movement";
        /// <summary>
        /// Name and level joined by a space, e.g. "Sword 3".
        /// </summary>
        private const string weaponName = "{0} {1}";
        
        private EffectsSettings effectsSettings;
        private RuneSettings runeSettings;
        public Subject<bool> OnOpenClose { get; } = new Subject<bool>();

        [Inject]
        private void Init(
            EffectsSettings effectsSettings,
            RuneSettings runeSettings)
        {
            this.effectsSettings = effectsSettings;
            this.runeSettings = runeSettings;
        }

        public void SetUi(PlayerEquipmentView newEquip)
        {
            // Reset to the empty look first, so a previous weapon's effect background does not
            // carry over; only SetEffects switches it.
            background.sprite = emptyEffectSprite;
            
            // A null view hides the damage, perk and effects sections and shows a fixed label
            // instead.
            if (newEquip == null)
            {
                nameText.text = "No weapon";
                damageText.enabled = false;
                perkInfo.SetActive(false);
                effectsInfo.SetActive(false);
                return;
            }

            nameText.text = String.Format(weaponName, newEquip.Equipment.Name, newEquip.Level);
            SetDamage(newEquip);
            SetPerk(newEquip);
            SetSlots(newEquip);
            return;

            void SetDamage(PlayerEquipmentView equip)
            {
                damageText.enabled = true;

                switch (equip.Equipment)
                {
                    case DamagingEquipment damagingEquipment:
                    {
                        // Damage 10 with 0.1 per level at level 3 gives 12. Math.Round rounds to
                        // nearest with ties to even, so 12.5 shows as 12.
                        var infoModPerLevel = (equip.Level - 1) * damagingEquipment.DamageModPerLevel;
                        var infoDamage = (damagingEquipment.Damage + damagingEquipment.Damage * infoModPerLevel);
                        var dmg = Math.Round(infoDamage);
                        damageText.text = string.Format(LocalizationManager.GetText(damageKey), dmg);
                        break;
                    }
                    case Shield shield:
                    {
                        // Additive per level: Defence 5 with 2 per level at level 3 gives 9.
                        var infoBlockModPerLevel = (equip.Level - 1) * shield.DefenceValuePerLevel;
                        var infoBlock = shield.Defence + infoBlockModPerLevel;
                        var def = Math.Round(infoBlock);
                        damageText.text = string.Format(LocalizationManager.GetText(blockKey), def);
                        break;
                    }
                }
            }

            void SetPerk(PlayerEquipmentView equip)
            {
                var perkExist = equip.Perk != null;
                // The perk section is hidden without a perk, and the icon object is hidden when
                // the perk has no icon.
                perkInfo.SetActive(perkExist);
                if (!perkExist) return;
                
                perkInfoText.text = equip.Perk.GetDescription();
                perkIcon.gameObject.SetActive(equip.Perk.Icon != null);
                perkIcon.sprite = equip.Perk.Icon;
            }

            void SetSlots(PlayerEquipmentView equip)
            {
                var slotExist = equip.Slot != null;
                
                // Effects stay hidden unless the slot exists and has an effect key.
                effectsInfo.SetActive(false);

                if (slotExist)
                {
                    var effectExist = equip.Slot.EffectKey != null;
                    effectsInfo.SetActive(effectExist);
                
                    if (!effectExist) return;
                    
                    SetEffects(equip);
                    return;
                }
                
                effectsInfo.SetActive(false);
            }

            void SetEffects(PlayerEquipmentView equip)
            {
                // Destroy takes effect at the end of the frame, so the old rows still exist while
                // the new ones are instantiated after them.
                foreach (Transform child in effectsInfo.transform)
                {
                    Destroy(child.gameObject);
                }
                
                var mainSlot = Instantiate(slotPrefab, Vector3.zero, Quaternion.identity, effectsInfo.transform);
                // runeSettings needs an entry whose effect type equals the slot's key, or First
                // throws. The same holds for each extension below.
                var mainRune = runeSettings.runeSettings.First(x => x.EffectType.Type == equip.Slot.EffectKey);
                mainSlot.InitMain(equip, equip.Slot, mainRune.Sprite);
                
                // Distinct gives one row per extension type; the row reads how often that type is
                // stacked through ExtendsCount.
                foreach (var extension in equip.Slot.Extensions.Distinct())
                {
                    var rune = Instantiate(slotPrefab, Vector3.zero, Quaternion.identity, effectsInfo.transform);
                    var icon = runeSettings.runeSettings.First(x => x.EffectType.Type == extension).EffectIcon;
                    rune.InitExtension(equip.Slot, extension, icon);
                }

                background.sprite = hasEffectSprite;
            }
        }
        
        public void SetUi(WeaponUltimate ultimate, PlayerStateBehaviour player)
        {
            // The ultimate panel uses the effect background and shows the level kept by the
            // player's ultimate manager.
            background.sprite = hasEffectSprite;
            
            nameText.text = String.Format(weaponName, ultimate.Name, player.UltimateManager.Level);
            damageText.text = string.Format(LocalizationManager.GetText(damageKey), ultimate.Damage);
            damageText.gameObject.SetActive(true);
            // Removes rows from an earlier call. The perk text field is reused for the ultimate's
            // description at the end.
            ClearPanel();
            
            ultimateStats.SetActive(true);
            perkIcon.gameObject.SetActive(false);
            
            // First pass: one row and one Data per upgrade, holding its own value, which is
            // speed-scaled for movement upgrades.
            var list = new List<Data>();
            foreach (var upgradeData in player.UltimateManager.UltimateUpgrades)
            {
                var element = Instantiate(infoElement, ultimateStats.transform);
                float value = upgradeData.Value();
                var info = upgradeData.Info;
                if (upgradeData.Id.Contains(MovementId))
                {
                    value *= player.StatsManagerPlayer.Speed.Value;
                }

                list.Add(new Data(element, false, value, info, upgradeData, ultimateStats.transform));
            }
            
            // Second pass: an upgrade flagged UseAdditional adds its i-th extra value to every
            // entry whose id equals Ids[i]. For example, upgrade A with Ids[0] "B" and Value(0) 3
            // raises B's 5 to 8. Speed scaling follows A's id, not B's.
            foreach (var element in list)
            {
                if (!element.UpgradeData.UseAdditional) continue;
                if(element.Container != ultimateStats.transform) continue;

                for (int i = 0; i < element.UpgradeData.AdditionalValuesCount; i++)
                {
                    // Ids must have at least AdditionalValuesCount entries; an id that matches no
                    // entry adds nothing.
                    var data = list.Where(x => x.UpgradeData.Id.Equals(element.UpgradeData.Ids[i])).ToList();
                    float value = element.UpgradeData.Value(i);
                    if (element.UpgradeData.Id.Contains(MovementId))
                    {
                        value *= player.StatsManagerPlayer.Speed.Value;
                    }
                    data.ForEach(x => x.Value += value);
                }
            }

            // Rows are written only after all additions, so each shows its final total, and none
            // is marked upgraded.
            foreach (var element in list)
            {
                element.Element.SetInfo(element.IsUpgraded, element.Value, element.Info);
            }

            perkInfoText.text = ultimate.Description;
        }

        /// <summary>
        /// Destroys every ultimate stat row; removal completes at the end of the frame.
        /// </summary>
        public void ClearPanel()
        {
            foreach (Transform child in ultimateStats.transform)
            {
                Destroy(child.gameObject);
            }
        }
        
        public void SetPrise(ShopSlotPrice slotPrice)
        {
            // Assigning transform.parent keeps the price object's world position.
            slotPrice.transform.parent = priceParent;
        }
        
        [Serializable]
        private struct AttackSpeedSettings
        {
            public string Text;
            public float RequiredAttackSpeed;
        }

        /// <summary>
        /// Mutable row record; Value accumulates the additional values during the second pass.
        /// </summary>
        private class Data
        {
            public UpgradeUltimateElementInfoElement Element;
            public bool IsUpgraded;
            public float Value;
            public string Info;
            public WeaponUltimate.UltimateUpgradeData UpgradeData;
            public Transform Container;

            public Data(UpgradeUltimateElementInfoElement element, bool isUpgraded, float value, string info, WeaponUltimate.UltimateUpgradeData upgradeData, Transform container)
            {
                Element = element;
                IsUpgraded = isUpgraded;
                Value = value;
                Info = info;
                UpgradeData = upgradeData;
                Container = container;
            }
        }
    }
}
