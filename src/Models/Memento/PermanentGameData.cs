/*
 * Save data that outlives a single run: player slot count, last player type and palette, death and
 * achievement flags, experience, dialogue, talents, statistics by key, unlocks, achievements,
 * quests, palettes, hub players and found items. Everything except StoryData is readonly and set
 * only in the constructor, and collections are kept by reference.
 */
using System;
using System.Collections.Generic;
using Achievements;
using Factories;
using Hub;
using Managers;
using Quests;
using Storages;
using UnityEngine;
using Zenject;

namespace Models.Memento
{
    [System.Serializable]
    public class PermanentGameData
    {
        public readonly int PlayersSlotsCount;
        public readonly string LastPlayerType;
        public readonly int LastPlayerPallete;
        public readonly bool IsPlayerDead;
        public readonly bool IsAchievementsUpdated;

        public readonly int Exp;
        public readonly TrainingDialogueController.DialogueStorageData DialogueStorage;
        public readonly TalentManagerData TalentData;
        /// <summary>
        /// Keyed by string; the constructor stores the caller's dictionary itself.
        /// </summary>
        public readonly Dictionary<string, StatisticData> StatisticData;
        public readonly GameUnlockData GameUnlockData;
        public readonly AchievementPermanentData[] AchievementData;
        public readonly QuestManager.PermanentQuestData QuestData;
        public readonly List<PalleteData> PalletesData;
        /// <summary>
        /// Holds the same per-player run record used inside ResettableGameData, one per hub player.
        /// </summary>
        public readonly List<ResettablePlayerData> HubPlayersData;
        public readonly List<FoundedItemData> FoundedItems;

        /// <summary>
        /// The only field that can be replaced after construction.
        /// </summary>
        public StoryData StoryData;
        
        /// <summary>
        /// The parameter order differs from the field order: achievementData comes before
        /// dialogueStorage, and foundedItems before questData, so positional calls must follow this
        /// list.
        /// </summary>
        public PermanentGameData(int playersSlotsCount, string lastPlayerType, int lastPlayerPallete, bool isPlayerDead, 
            bool isAchievementsUpdated, int exp,
            TalentManagerData talentData, Dictionary<string, StatisticData> statisticData, GameUnlockData gameUnlockData,
            AchievementPermanentData[] achievementData, TrainingDialogueController.DialogueStorageData dialogueStorage, List<FoundedItemData> foundedItems,
            QuestManager.PermanentQuestData questData, List<PalleteData> palletesData, List<ResettablePlayerData> hubPlayersData,
            StoryData storyData)
        {
            PlayersSlotsCount = playersSlotsCount;
            LastPlayerType = lastPlayerType;
            LastPlayerPallete = lastPlayerPallete;
            IsPlayerDead = isPlayerDead;
            IsAchievementsUpdated = isAchievementsUpdated;
            Exp = exp;
            TalentData = talentData;
            AchievementData = achievementData;
            StatisticData = statisticData;
            GameUnlockData = gameUnlockData;
            DialogueStorage = dialogueStorage;
            FoundedItems = foundedItems;
            QuestData = questData;
            PalletesData = palletesData;
            HubPlayersData = hubPlayersData;
            StoryData = storyData;
        }
    }
}
