/*
 * Holds a perk's saved state. Level is the field every perk's value formula reads.
 */
using System;
using Custom;

namespace Perks
{
    [Serializable]
    public class PerkData : ImprovementData
    {
        public string Id;
        public int Level;
        public string EquipmentId;
    }
}
