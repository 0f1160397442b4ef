using System;

namespace Models
{
    /// <summary>
    /// A modifier's saved data: the effect, the player state in which it goes off, the level, the rarity and the creation time.
    /// </summary>
    [Serializable]
    public class ModifierData
    {
        public readonly string EffectId;
        public readonly string StateId;
        public readonly int Level;
        public readonly int Rarity;
        public readonly long CreationTime;

        /// <summary>
        /// Plain value carrier. Modifier copies every field from it, and GetModifierData rebuilds
        /// it from the same five values.
        /// </summary>
        public ModifierData(string effectId, string stateId, int level, int rarity, long creationTime)
        {
            EffectId = effectId;
            StateId = stateId;
            Level = level;
            Rarity = rarity;
            CreationTime = creationTime;
        }
    }
}
