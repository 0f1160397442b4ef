/*
 * Builds a ModifierSlot for a slot key by picking the matching event stream from an
 * ITriggersHandler. Each slot also receives that key's entry from the shared slot settings and the
 * shared EffectFactory. For example, Shoot subscribes the slot to OnProjectileHit, and
 * PerfectShoot subscribes it to OnAnyProjectileHitPerfect. Every key without its own case, such as
 * a plain attack key if one exists, falls through to OnAttack. Adding a new key therefore needs a
 * new case here, or its slot will fire on ordinary attacks.
 */
using Managers;
using UnityEngine;
using Zenject;

namespace Modifiers
{
    public class ModifierSlotFactory : IFactory<KeyStorages.ModifierSlotKeyStorage, Custom.ITriggersHandler,ModifierSlot>
    {
        private ScrObj.ModifiersSlotsSettings settings;
        private EffectFactory effectFactory;

        public ModifierSlotFactory(ScrObj.ModifiersSlotsSettings settings, EffectFactory effectFactory)
        {
            this.settings = settings;
            this.effectFactory = effectFactory;
        }

        public ModifierSlot Create(KeyStorages.ModifierSlotKeyStorage key, Custom.ITriggersHandler triggersHandler) 
        {
            switch (key)
            {
                case KeyStorages.ModifierSlotKeyStorage.PerfectAttack:
                    return new ModifierSlot(triggersHandler.OnPerfectAttack, settings.Settings[key], effectFactory);

                case KeyStorages.ModifierSlotKeyStorage.ChargedAttack:
                    return new ModifierSlot(triggersHandler.OnChargedAttack, settings.Settings[key], effectFactory);

                case KeyStorages.ModifierSlotKeyStorage.Block:
                    return new ModifierSlot(triggersHandler.OnBlock, settings.Settings[key], effectFactory);

                case KeyStorages.ModifierSlotKeyStorage.Parry:
                    return new ModifierSlot(triggersHandler.OnParry, settings.Settings[key], effectFactory);

                case KeyStorages.ModifierSlotKeyStorage.Shoot:
                    return new ModifierSlot(triggersHandler.OnProjectileHit, settings.Settings[key], effectFactory);

                case KeyStorages.ModifierSlotKeyStorage.AltShoot:
                    return new ModifierSlot(triggersHandler.OnAltProjectileHit, settings.Settings[key], effectFactory);

                case KeyStorages.ModifierSlotKeyStorage.PerfectShoot:
                    return new ModifierSlot(triggersHandler.OnAnyProjectileHitPerfect, settings.Settings[key], effectFactory);

                case KeyStorages.ModifierSlotKeyStorage.ChargedShoot:
                    return new ModifierSlot(triggersHandler.OnAnyProjectileHitCharged, settings.Settings[key], effectFactory);

                case KeyStorages.ModifierSlotKeyStorage.SpecialHit:
                    return new ModifierSlot(triggersHandler.OnSpecialHit, settings.Settings[key], effectFactory);
            }

            // This is the fallback for keys not matched above.
            return new ModifierSlot(triggersHandler.OnAttack, settings.Settings[key], effectFactory);
        }
    }
}
