/*
 * Save data for the current run: difficulty, stage, progress, scene, room and map flags, the
 * player's run state, resettable achievement and quest data, and per-base data. Every field is
 * readonly except ResettablePlayerData, which DeletePlayerData can clear while the rest stays.
 */
using System;
using Achievements;
using Quests;
using Storages;
using UnityEngine;
using Zenject;

namespace Models.Memento
{
    [System.Serializable]
    public class ResettableGameData
    {
        public readonly int Difficulty;
        public readonly int GameStage;
        public readonly int Progress;
        public readonly string CurrentScene;
        public readonly bool IsAllRoomsVisited;
        public readonly bool IsReverseMap;
        public ResettablePlayerData ResettablePlayerData { get; private set; }

        public readonly AchievementResetableData[] AchievementData;
        public readonly QuestManager.ResettableData QuestData;

        public readonly ResettableBaseData[] ResettableBaseDatas;

        /// <summary>
        /// resettableBaseDatas comes last in the parameters, after questData.
        /// </summary>
        public ResettableGameData(int difficulty, int gameStage, int progress,  
            string currentScene, bool isAllRoomsVisited, bool isReverseMap, ResettablePlayerData resettablePlayerData,
            AchievementResetableData[] achievementData, QuestManager.ResettableData questData, ResettableBaseData[] resettableBaseDatas)
        {
            Difficulty = difficulty;
            GameStage = gameStage;
            Progress = progress;
            CurrentScene = currentScene;
            IsAllRoomsVisited = isAllRoomsVisited;
            IsReverseMap = isReverseMap;
            ResettablePlayerData = resettablePlayerData;
            AchievementData = achievementData;
            ResettableBaseDatas = resettableBaseDatas;
            QuestData = questData;
        }

        public void DeletePlayerData()
        {
            // Leaves the run's other data in place; GameData.DeleteResettableData(false) goes
            // through this.
            ResettablePlayerData = null;
        }
    }
}
