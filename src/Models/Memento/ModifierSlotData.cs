/*
 * Saved state of a modifier slot: the effect key, its extension keys, the effect's data and the
 * trigger key. The fields are readonly and set only by the constructor, and the extensions array
 * is stored by reference.
 */
using System;
using Effects.Base;
using KeyStorages;
using UnityEngine;

namespace Models.Memento
{
    [System.Serializable]
    public class ModifierSlotData
    {
        public readonly string EffectKey;
        public readonly string[] Extensions;
        public readonly Effect.Data EffectData;
        public readonly ModifierSlotKeyStorage Trigger;

        public ModifierSlotData(string effectKey, string[] extensions, Effect.Data effectData, ModifierSlotKeyStorage trigger)
        {
            EffectKey = effectKey;
            Extensions = extensions;
            EffectData = effectData;
            Trigger = trigger;
        }
    }
}
