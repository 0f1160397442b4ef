/*
 * Serializable equipment record with an id, a level, and optional slot and perk data that default
 * to null; Level is the only field still writable after construction.
 */
using System;
using Perks;

namespace Models.Memento {
    [Serializable]
    public class EquipmentData {
        public readonly string Id;
        public int Level;
        public readonly ModifierSlotData SlotData;
        public readonly PerkData PerkData;

        public EquipmentData(string id, int level, ModifierSlotData slotData = null, PerkData perkData = null) {
            Id = id;
            Level = level;
            SlotData = slotData;
            PerkData = perkData;
        }
    }
}
