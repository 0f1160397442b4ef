/*
 * Lets the player buy one level for the primary or secondary hand item with the score. Each hand
 * has a WeaponSettings panel that ApplySettingsToUi fills with name, sprite, current and next
 * level, price, and damage, defence, slot effect or perk text; the first entry serves the primary
 * hand and the second the secondary. Panels and button states are refreshed on Open and on every
 * score change. Apply upgrades the item behind the last selected button, and a purchase is
 * announced through OnCompleted.
 */
using System;
using System.Collections.Generic;
using Architecture;
using Effects.Base;
using Factories;
using Lean.Localization;
using Managers;
using Modifiers;
using Perks;
using TMPro;
using UI.Windows;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Zenject;

namespace UI.Windows
{
    public class UpgradeWeaponWindow : Window
    {
        [SerializeField]
        [Header("1 - основная рука, 2 - дополнительная")]
        private List<WeaponSettings> weaponSettings;

        /// <summary>
        /// Inspector-filled references for one hand's panel; it is passed by value, but its fields
        /// refer to scene objects, so ApplySettingsToUi's changes show up on screen.
        /// </summary>
        [Serializable]
        private struct WeaponSettings
        {
            public GameObject parentObject;
            public List<Image> weaponSprites;
            public TextMeshProUGUI weaponName;
            public GameObject priceObject;
            public CanvasGroup canvasGroup;
            public UISelectionImage selectionImage;
            
            public TextMeshProUGUI price;
            
            public TextMeshProUGUI damageWas;
            public TextMeshProUGUI levelWas;
            public TextMeshProUGUI infoWas;
            
            public TextMeshProUGUI damageUpgraded;
            public TextMeshProUGUI levelUpgraded;
            public TextMeshProUGUI infoUpgraded;
            
            public TextMeshProUGUI noMoneyText;
        }
        
        [SerializeField] 
        private Button primaryHandButton;
        [SerializeField] 
        private Button secondaryHandButton;

        private PlayerStateBehaviour player;
        private PlayerInventory playerInventory;

        private PerkFactory perkFactory;
        private EffectFactory effectFactory;

        [SerializeField, LeanTranslationName]
        private string damageKey;
        [SerializeField, LeanTranslationName]
        private string defenceKey;
        [SerializeField, LeanTranslationName]
        private string slotWithEffectInfoKey;
        [SerializeField, LeanTranslationName]
        private string levelKey;
        [SerializeField, LeanTranslationName]
        private string notEnoughKey;
        
        /// <summary>
        /// Format string that places a perk description unchanged.
        /// </summary>
        private const string perk = "{0}";
        
        private const int minimalCost = 100;
        private const int costPerLevel = 100;

        /// <summary>
        /// The hand button that was selected last; it is null until either button is selected, and
        /// Apply treats null as the primary hand.
        /// </summary>
        private GameObject selectedButton;

        public Subject<Unit> OnCompleted = new Subject<Unit>();

        /// <summary>
        /// Called by Zenject on injection; Awake, Open and the price checks all read the player and
        /// playerInventory set here.
        /// </summary>
        [Inject]
        public void Init(PlayersManager playersManager, PerkFactory perkFactory, EffectFactory effectFactory)
        {
            player = playersManager.Player;
            playerInventory = player.Inventory;
            this.perkFactory = perkFactory;
            this.effectFactory = effectFactory;
        }

        public override void Awake()
        {
            base.Awake();

            // Each score change re-renders both panels and enables a hand button only when that
            // hand holds an item the score can pay for, so a purchase, which lowers the score,
            // refreshes the window by itself.
            var playerScore = player.StatsManagerPlayer.Score;
            playerScore.Subscribe(_ =>
            {
                ApplySettingsToUi(playerInventory.PrimaryWeaponView.Value, weaponSettings[0]);
                ApplySettingsToUi(playerInventory.SecondaryWeaponView.Value, weaponSettings[1]);
                primaryHandButton.interactable = 
                    playerInventory.PrimaryWeaponView.Value != null && playerScore.Value >= GetPrice(playerInventory.PrimaryWeaponView.Value);
                secondaryHandButton.interactable =
                    playerInventory.SecondaryWeaponView.Value != null && playerScore.Value >= GetPrice(playerInventory.SecondaryWeaponView.Value);
            }).AddTo(this);

            // The select events of both buttons feed one stream that remembers which button's
            // object was selected last.
            Observable.Merge(primaryHandButton.OnSelectAsObservable().Select(_ => primaryHandButton.gameObject),
                secondaryHandButton.OnSelectAsObservable().Select(_ => secondaryHandButton.gameObject))
                .Subscribe(button =>
                {
                    selectedButton = button;
                }).AddTo(this);
        }

        public override void Apply()
        {
            // base.Apply emits the applied stream before the upgrade is tried.
            base.Apply();

            if (selectedButton == null)
            {
                this.TryUpgradeEquipment(playerInventory.PrimaryWeaponView.Value);
                return;
            }
            // Any selected object other than the primary button counts as the secondary hand.
            this.TryUpgradeEquipment(selectedButton.Equals(primaryHandButton.gameObject)
                ? playerInventory.PrimaryWeaponView.Value
                : playerInventory.SecondaryWeaponView.Value);
        }

        public override void Open()
        {
            // Panels and buttons are refreshed before base.Open activates the window, so it opens
            // with current values.
            ApplySettingsToUi(playerInventory.PrimaryWeaponView.Value, weaponSettings[0]);
            ApplySettingsToUi(playerInventory.SecondaryWeaponView.Value, weaponSettings[1]);
            
            var playerScore = player.StatsManagerPlayer.Score;
            primaryHandButton.interactable =
                playerInventory.PrimaryWeaponView.Value != null &&
                playerScore.Value >= GetPrice(playerInventory.PrimaryWeaponView.Value);
            secondaryHandButton.interactable =
                playerInventory.SecondaryWeaponView.Value != null &&
                playerScore.Value >= GetPrice(playerInventory.SecondaryWeaponView.Value);
            
            base.Open();
            
            // Selecting the primary button here also records it in selectedButton through the
            // select stream.
            EventSystem.current.SetSelectedGameObject(primaryHandButton.gameObject);
        }

        private void ApplySettingsToUi(PlayerEquipmentView equipmentView, WeaponSettings settings)
        {
            // An empty hand hides its whole panel, and nothing else is written.
            if (equipmentView == null)
            {
                settings.parentObject.SetActive(false);
                return;
            }

            settings.parentObject.SetActive(true);
            settings.weaponName.text = equipmentView.Equipment.Name;
            settings.weaponSprites.ForEach(x =>
            {
                x.sprite = equipmentView.UISprite;
            });

            settings.levelWas.text = $"{LocalizationManager.GetText(levelKey)} {equipmentView.Level}";
            settings.levelUpgraded.text = $"{LocalizationManager.GetText(levelKey)} <color=green>{equipmentView.Level + 1}</color>";

            var price = GetPrice(equipmentView);
            // Affordable prices are drawn white and others grey, using TextMeshPro rich-text color
            // tags.
            var color = player.StatsManagerPlayer.Score.Value >= price ? "#ffffff" : "#999999";
            settings.price.text = $"<color={color}>x{price}</color>";
            
            settings.infoWas.text = "";
            settings.infoUpgraded.text = "";

            var playerMoney = player.StatsManagerPlayer.Score.Value;
            // Affordability switches between the price display and the not-enough-money text, and
            // dims the panel to 70% opacity when the score is short.
            settings.priceObject.SetActive(playerMoney >= price);
            
            settings.noMoneyText.text = $"{LocalizationManager.GetText(notEnoughKey)} {price}";
            settings.noMoneyText.gameObject.SetActive(playerMoney < price);
            
            settings.canvasGroup.alpha = playerMoney < price ? 0.7f : 1f;
            settings.canvasGroup.interactable = playerMoney >= price;
            settings.selectionImage.enabled = playerMoney >= price;

            // Damage grows by DamageModPerLevel of the base damage for each level above 1: with
            // base 10 and 0.1 per level, level 3 shows 10 + 10*0.2 = 12 now and 10 + 10*0.3 = 13
            // after the upgrade, each cut to an int.
            if (equipmentView.Equipment is DamagingEquipment weapon)
            {
                var wasDamageModifier = (equipmentView.Level - 1) * weapon.DamageModPerLevel;
                var wasDamage = weapon.Damage + weapon.Damage * wasDamageModifier;
                
                var upgradedDamageModifier = equipmentView.Level * weapon.DamageModPerLevel;
                var upgradedDamage = weapon.Damage + weapon.Damage * upgradedDamageModifier;
                
                settings.damageWas.text = $"{LocalizationManager.GetText(damageKey)} {(int)wasDamage}"; 
                settings.damageUpgraded.text = $"{LocalizationManager.GetText(damageKey)} <color=green>{(int)upgradedDamage}</color>";
            }
            
            // Defence adds a flat DefenceValuePerLevel for each level above 1 and reuses the
            // damage labels: with defence 5 and 2 per level, level 3 shows 9 now and 11 after the
            // upgrade.
            if (equipmentView.Equipment is Shield shield)
            {
                var wasDefenceModifier = (equipmentView.Level - 1) * shield.DefenceValuePerLevel;
                var wasDefence = shield.Defence + wasDefenceModifier;
                
                var upgradedDefenceModifier = equipmentView.Level * shield.DefenceValuePerLevel;
                var upgradedDefence = shield.Defence + upgradedDefenceModifier;
                settings.damageWas.text = $"{LocalizationManager.GetText(defenceKey)} {(int)wasDefence}"; 
                settings.damageUpgraded.text = $"{LocalizationManager.GetText(defenceKey)} <color=green>{(int)upgradedDefence}</color>";
            }

            // Builds the slot's effect at its current and next level only to read their base
            // values, which are scaled by the slot coefficient and truncated to int.
            if (equipmentView.Slot != null && equipmentView.Slot.EffectKey != null)
            {
                var slot = equipmentView.Slot;
                var wasEffect = effectFactory.Create(slot.EffectKey, slot.EffectLevel, player);
                var upgradedEffect = effectFactory.Create(slot.EffectKey, slot.EffectLevel + 1, player);
                settings.infoWas.text = string.Format(LocalizationManager.GetText(slotWithEffectInfoKey), slot.Settings.Name, slot.EffectKey, (int)(wasEffect.BaseData.Value * slot.Settings.Coefficient));
                settings.infoUpgraded.text = string.Format(LocalizationManager.GetText(slotWithEffectInfoKey), slot.Settings.Name, slot.EffectKey, $"<color=green>{(int)(upgradedEffect.BaseData.Value * slot.Settings.Coefficient)}</color>");
            }

            // This runs after the slot block, so a perk's text replaces any slot effect text in
            // the info labels.
            if (equipmentView.Perk != null)
            {
                var perkData = equipmentView.Perk.SavableData;
                // Creates a copy of the perk one level higher from its saved type name, equipment
                // id and level, to describe the upgrade; the value shows in green only if the
                // created perk's level is above the current one, and it is rounded to one decimal.
                var upgradedPerk = perkFactory.Create(Type.GetType(perkData.Type), perkData.EquipmentId, perkData.Level + 1, null);
                var perkValueColor = upgradedPerk.SavableData.Level > equipmentView.Perk.SavableData.Level ? "<color=green>" : "<color=white>";
                
                settings.infoWas.text = string.Format(perk, equipmentView.Perk.GetDescription());
                settings.infoUpgraded.text = string.Format(perk, upgradedPerk.Description + $"{perkValueColor} " + $"{Math.Round((double)upgradedPerk.DescriptionValue, 1)}" + $"</color>" + upgradedPerk.Measure);
            }
        }

        /// <summary>
        /// Level 1 costs 100, and each further level adds 100: level 3 costs 100 + 2*100 = 300.
        /// </summary>
        private int GetPrice(PlayerEquipmentView equip)
        {
            return minimalCost + (equip.Level - 1) * costPerLevel;
        }

        /// <summary>
        /// Does nothing for an empty hand or a score below the price; otherwise it spends the
        /// score, levels the item up and emits OnCompleted.
        /// </summary>
        private void TryUpgradeEquipment(PlayerEquipmentView equipmentView)
        {
            if (equipmentView == null)
            {
                return;
            }
            
            var price = GetPrice(equipmentView);
            var playerMoney = player.StatsManagerPlayer.Score.Value;
            if (playerMoney < price)
            {
                return;
            }

            player.StatsManagerPlayer.Score.Value -= price;
            equipmentView.LevelUp(true);
            
            OnCompleted.OnNext(Unit.Default);
        }
    }
}
