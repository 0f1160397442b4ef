using System;
using System.Collections.Generic;

namespace Models
{
    /// <summary>What the player has unlocked for good (saved in PermanentGameData): the player classes, runes, perks
    /// and artifacts that runs may offer, and the artifacts a run may start with.</summary>
    [Serializable]
    public class GameUnlockData
    {
        /// <summary>
        /// Keyed by class type name. Every collection is stored as given, not copied, so the caller
        /// and this object share the same instances.
        /// </summary>
        public Dictionary<string, PlayerUnlockData> PlayersData;
        /// <summary>
        /// Player classes that runs may offer.
        /// </summary>
        public List<string> UnlockedPlayers;
        public List<string> UnlockedRunes;
        public List<string> UnlockedPerks;
        /// <summary>
        /// Artifacts a run may start with, as distinct from those merely unlocked below.
        /// </summary>
        public List<string> StartedArtifactsKeys;
        public List<string> UnlockedArtifactsKeys;

        public GameUnlockData(Dictionary<string, PlayerUnlockData> playersData, List<string> unlockedPlayers,
            List<string> unlockedRunes, List<string> unlockedPerks, List<string> startedArtifactsKeys,
            List<string> unlockedArtifactsKeys)
        {
            // Nothing here is checked for null. A null argument stays null in the saved data.
            PlayersData = playersData;
            UnlockedPlayers = unlockedPlayers;
            UnlockedRunes = unlockedRunes;
            UnlockedPerks = unlockedPerks;
            StartedArtifactsKeys = startedArtifactsKeys;
            UnlockedArtifactsKeys = unlockedArtifactsKeys;
        }

        /// <summary>What one player class has unlocked, by the class's type name.</summary>
        [Serializable]
        public class PlayerUnlockData
        {
        }
    }
}
