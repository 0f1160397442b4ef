using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Storages;
using UnityEngine;

namespace Achievements
{
    /// <summary>The achievements' settings and the blank saved data of each, by the achievement's type name; and the
    /// reputation rewards for exploring a generated map.</summary>
    [CreateAssetMenu(fileName = "newAchievementStorage", menuName = "Achievements/Storage", order = 0)]
    public class AchievementStorage : BaseStorage
    {
        /// <summary>
        /// Keys are the achievement class's Type.ToString(), the same string written into each
        /// data's Type. The factory passes that string back to Type.GetType.
        /// </summary>
        [field: SerializeField] public Dictionary<string, AchievementSettings> Settings { get; private set; } = new();
        [field: SerializeField] public Dictionary<string, AchievementResetableData> ResetableDatas { get; private set; } = new();
        [field: SerializeField] public Dictionary<string, AchievementPermanentData> PermanentDatas { get; private set; } = new();

        [field: SerializeField] public Sprite AllRoomsVisitedIcon { get; private set; }
        /// <summary>Reputation for each grid slot of a newly visited room.</summary>
        [field: SerializeField] public int RoomVisitRewardCount { get; private set; } = 1;
        /// <summary>Reputation for entering a new location once every room of the map was visited.</summary>
        [field: SerializeField] public int AllRoomVisitRewardCount { get; private set; } = 10;

        /// <summary>Adds an entry for each achievement class that has none yet: its nested settings and data types, or the base ones.</summary>
        private void Scan()
        {
            // Only types in the executing assembly are scanned. Existing keys are skipped, so
            // settings already edited survive a rescan.
            foreach (var type in Assembly.GetExecutingAssembly().GetTypes().Where(t => !t.IsAbstract && IsAchievement(t)))
            {
                var key = type.ToString();
                if (Settings.ContainsKey(key))
                    continue;

                Settings.Add(key, (AchievementSettings)Activator.CreateInstance(FindTypeIn<AchievementSettings>(type)));
                ResetableDatas[key] = (AchievementResetableData)Activator.CreateInstance(FindTypeIn<AchievementResetableData>(type));
                PermanentDatas[key] = (AchievementPermanentData)Activator.CreateInstance(FindTypeIn<AchievementPermanentData>(type));
                ResetableDatas[key].Type = key;
                PermanentDatas[key].Type = key;
            }
        }

        private static bool IsAchievement(Type type)
        {
            // Walks the whole base chain, so indirect subclasses of Achievement<,,> count too.
            for (var t = type; t != null; t = t.BaseType)
                if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(Achievement<,,>))
                    return true;
            return false;
        }

        /// <summary>The type's nested class deriving from T, or T itself.</summary>
        private static Type FindTypeIn<T>(Type type) =>
            type.GetNestedTypes().LastOrDefault(t => t.IsSubclassOf(typeof(T))) ?? typeof(T);

        public AchievementSettings GetSettings(Type type) => GetSettings(type.ToString());

        /// <summary>
        /// The indexer throws KeyNotFoundException for an unknown type.
        /// </summary>
        public AchievementSettings GetSettings(string type) => Settings[type];

        public AchievementResetableData GetResetableData(Type type) => GetResetableData(type.ToString());

        public AchievementResetableData GetResetableData(string type) => Blank(ResetableDatas, type);

        public AchievementPermanentData GetPermanentData(Type type) => GetPermanentData(type.ToString());

        public AchievementPermanentData GetPermanentData(string type) => Blank(PermanentDatas, type);

        /// <summary>A fresh data object of the type stored for the achievement, marked with the achievement's type.</summary>
        private static T Blank<T>(Dictionary<string, T> datas, string type) where T : Custom.ImprovementData
        {
            // A new instance of the stored object's runtime type, so callers never share the
            // asset's instance. Its field values are not copied, and the type needs a public
            // parameterless constructor.
            var data = (T)Activator.CreateInstance(datas[type].GetType());
            data.Type = type;
            return data;
        }
    }
}
