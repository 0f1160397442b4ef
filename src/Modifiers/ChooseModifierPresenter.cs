/*
 * Drives the rune-choice window. CreateModifier stores the rune, its data and the matching effect
 * settings, and must run before Open, which passes them to the window. Apply then puts the effect
 * into the chosen slot and consumes the rune.
 */
using Effects.Base;
using Modifiers.Runes;
using ScrObj;
using UI.Windows;

namespace Modifiers
{
    public class ChooseModifierPresenter : DataWindowPresenter<ChooseModifierWindow, PlayerStateBehaviour>
    {
        private Effect.Data effectData;
        private RuneSettings.RuneData runeData;
        private RuneView rune;
        private EffectsSettings effectsSettings;

        public ChooseModifierPresenter(WindowInputManager windowInput, ChooseModifierWindow window, WindowsManager windowsManager,
            EffectsSettings effectsSettings)
            : base(windowInput, window, windowsManager)
        {
            this.effectsSettings = effectsSettings;
        }

        /// <summary>
        /// The effect settings are looked up by type here, so a later Open always uses the latest
        /// rune given.
        /// </summary>
        public void CreateModifier(System.Type effectType, RuneSettings.RuneData runeData, RuneView rune)
        {
            effectData = effectsSettings.GetSettings(effectType);
            this.runeData = runeData;
            this.rune = rune;
        }

        public override void Open(PlayerStateBehaviour player)
        {
            window.Init(player, runeData, effectData);
            base.Open(player);
        }

        public override void Apply()
        {
            // With no chosen slot, nothing happens and the window stays open.
            if (window.SelectedSlot == null)
                return;

            base.Apply();
            
            // The rune is flagged as acted before the slot changes and before it is destroyed at
            // the end.
            rune.IsActed = true;
            System.Type type = System.Type.GetType(effectData.Type);

            ModifierSlot slot = window.SelectedSlot;

            // The same effect type as the main effect upgrades it, and a different type becomes an
            // extension. An empty slot gets the effect at level 1.
            if (slot.EffectKey != null)
            {
                if (slot.EffectKey == type)
                    slot.Upgrade();
                else
                {
                    slot.AddExtension(type);
                }
            }
            else
                slot.AddEffect(type, 1);
            slot.SetActive(false);
            slot.SetActive(true); //to refresh UI
            Close();
            // Runs after Close, so the window is already shut when the rune is removed.
            rune.ApplyAndDestroy();
        }
    }
}
