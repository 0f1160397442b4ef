using System;
using System.Collections.Generic;
using Storages;
using UnityEngine;

namespace Achievements
{
    /// <summary>The achievements' settings and the blank saved data of each, by the achievement's type name; and the
    /// reputation rewards for exploring a generated map.</summary>
    [CreateAssetMenu(fileName = "newAchievementStorage", menuName = "Achievements/Storage", order = 0)]
    public class AchievementStorage : BaseStorage
    {
        [field: SerializeField] public Dictionary<string, AchievementSettings> Settings { get; private set; } = new();
        [field: SerializeField] public Dictionary<string, AchievementResetableData> ResetableDatas { get; private set; } = new();
        [field: SerializeField] public Dictionary<string, AchievementPermanentData> PermanentDatas { get; private set; } = new();

        [field: SerializeField] public Sprite AllRoomsVisitedIcon { get; private set; }
        /// <summary>Reputation for each grid slot of a newly visited room.</summary>
        [field: SerializeField] public int RoomVisitRewardCount { get; private set; } = 1;
        /// <summary>Reputation for entering a new location once every room of the map was visited.</summary>
        [field: SerializeField] public int AllRoomVisitRewardCount { get; private set; } = 10;

        public AchievementSettings GetSettings(Type type) => GetSettings(type.ToString());

        public AchievementSettings GetSettings(string type) => Settings[type];

        public AchievementResetableData GetResetableData(Type type) => GetResetableData(type.ToString());

        public AchievementResetableData GetResetableData(string type) => Blank(ResetableDatas, type);

        public AchievementPermanentData GetPermanentData(Type type) => GetPermanentData(type.ToString());

        public AchievementPermanentData GetPermanentData(string type) => Blank(PermanentDatas, type);

        /// <summary>A fresh data object of the type stored for the achievement, marked with the achievement's type.</summary>
        private static T Blank<T>(Dictionary<string, T> datas, string type) where T : Custom.ImprovementData
        {
            var data = (T)Activator.CreateInstance(datas[type].GetType());
            data.Type = type;
            return data;
        }
    }
}
