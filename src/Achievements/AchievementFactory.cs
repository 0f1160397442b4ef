/*
 * Builds achievements by reflection. The concrete type name stored in the resetable data is
 * resolved with Type.GetType, and Zenject's container constructs it with settings, resetable data
 * and permanent data as explicit arguments while it injects everything else. Both overloads log
 * any failure and return null instead of throwing, so callers can receive null.
 */
using System;
using Zenject;

namespace Achievements
{
    public class AchievementFactory
    {
        private DiContainer container;
        private AchievementStorage achievementStorage;

        public AchievementFactory(DiContainer container ,AchievementStorage achievementStorage)
        {
            this.container = container;
            this.achievementStorage = achievementStorage;
        }

        /// <summary>
        /// Type.GetType needs a namespace-qualified name, and an assembly-qualified one for types
        /// outside the calling assembly and mscorlib.
        /// </summary>
        public IAchievement Create(AchievementResetableData resetableData, AchievementPermanentData permanentData)
        {
            try
            {
                var settings = achievementStorage.GetSettings(resetableData.Type);
                return (IAchievement)container.Instantiate(Type.GetType(resetableData.Type), new object[] { settings, resetableData, permanentData });
            }
            catch (Exception e)
            {
                UnityEngine.Debug.LogError("Cant create perk from type: " + resetableData.Type);
                UnityEngine.Debug.LogException(e);
                return null;
            }
        }

        /// <summary>
        /// All three objects are looked up by the given Type, but the type actually instantiated is
        /// the one named in the stored resetable data.
        /// </summary>
        public IAchievement Create(Type type)
        {
            try
            {
                var settings = achievementStorage.GetSettings(type);
                var resetableData = achievementStorage.GetResetableData(type);
                var permanentData = achievementStorage.GetPermanentData(type);
                return (IAchievement)container.Instantiate(Type.GetType(resetableData.Type), new object[] { settings, resetableData, permanentData });
            }
            catch (Exception e)
            {
                UnityEngine.Debug.LogError("Cant create achievement from type: " + type);
                UnityEngine.Debug.LogException(e);
                return null;
            }
        }
    }
}
