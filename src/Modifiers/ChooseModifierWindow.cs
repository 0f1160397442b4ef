/*
 * Window that lists one ChooseModifierElement for each active equipment that has a modifier slot,
 * and tracks which slot is chosen. Init(player, ...) rebuilds the list each time, Open moves UI
 * focus to the first row, and Apply takes the slot from the focused row before the base apply. The
 * presenter reads SelectedSlot afterward.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Architecture;
using Effects.Base;
using Lean.Localization;
using ScrObj;
using TMPro;
using UI.Windows;
using UnityEngine;
using UnityEngine.EventSystems;
using Zenject;

namespace Modifiers
{
    public class ChooseModifierWindow : Window
    {
        [SerializeField] private ChooseModifierElement chooseModifierElementPrefab;
        [SerializeField] private Transform elementsContainer;
        [SerializeField] private TextMeshProUGUI runeName;
        
        [SerializeField, LeanTranslationName] private string runeLocalizationKey;
        
        public ModifierSlot SelectedSlot { get; set; }

        private DiContainer container;
        private EffectFactory effectFactory;
        private PlayerStateBehaviour player;
        
        
        /// <summary>
        /// Called by Zenject injection. It keeps the container so rows can be created with their
        /// own injected fields, such as RuneSettings.
        /// </summary>
        [Inject]
        private void Init(DiContainer container, EffectFactory effectFactory, EffectsSettings effectsSettings)
        {
            this.container = container;
            this.effectFactory = effectFactory;
        }

        public void Init(PlayerStateBehaviour player, RuneSettings.RuneData runeData, Effect.Data effectData)
        {
            // Old rows are destroyed first, so calling Init again never stacks rows from an
            // earlier rune.
            ClearWindow();
            this.player = player;
            runeName.text = $"{LocalizationManager.GetText(runeLocalizationKey)} {LocalizationManager.GetText(runeData.Key)}";

            // Equipment without a slot is left out, which meets the row's need for a non-null
            // slot.
            var availableEquipments = player.Inventory.ActiveEquipmentViews.Where(m => m.Slot != null);
            foreach (PlayerEquipmentView equipmentView in availableEquipments)
            {
                // Rows are created through the DI container rather than a plain Instantiate, so
                // their [Inject] fields are filled.
                ChooseModifierElement element = container.InstantiatePrefabForComponent<ChooseModifierElement>
                                                        (chooseModifierElementPrefab, elementsContainer);
                element.SetModifier(equipmentView, effectData, runeData, effectFactory, this);
                activeSlots.Add(element);
            }

            // It defaults to the first listed slot, or null when no equipment has one; the
            // presenter's Apply then does nothing.
            SelectedSlot = availableEquipments.FirstOrDefault()?.Slot;
        }

        public override void Open()
        {
            base.Open();
            StartCoroutine(Select());
        }

        /// <summary>
        /// It waits until the end of the frame before handing focus to the first row, after Open
        /// has run this frame.
        /// </summary>
        private IEnumerator Select()
        {
            yield return new WaitForEndOfFrame();
            if (activeSlots.Count > 0)
            {
                EventSystem.current.SetSelectedGameObject(activeSlots[0].gameObject);
            }
        }

        private List<ChooseModifierElement> activeSlots = new List<ChooseModifierElement>();

        private void ClearWindow()
        {
            foreach (ChooseModifierElement activeSlot in activeSlots)
                Destroy(activeSlot.gameObject);
            activeSlots.Clear();
        }

        public override void Apply()
        {
            if(activeSlots.Count == 0)
                return;
            GameObject current = EventSystem.current.currentSelectedGameObject;
            // The focused UI object decides the slot. With nothing focused, it falls back to the
            // first active equipment that has a slot.
            SelectedSlot = current != null
                ? current.GetComponent<ChooseModifierElement>().AssignedSlot
                : player.Inventory.ActiveEquipmentViews.First(x => x.Slot != null).Slot;
            base.Apply();
        }
    }
}
