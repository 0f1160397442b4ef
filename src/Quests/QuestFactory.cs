/*
 * Builds quest instances through the Zenject container, pairing the stored settings and per-quest
 * data found in QuestStorage. Both Create overloads resolve the concrete class from the data's
 * Type string with Type.GetType. They pass the settings and data as extra constructor arguments,
 * which matches Quest's constructor. If any step throws, they log the error and return null.
 */
using System;
using System.Linq;
using UnityEngine;
using Zenject;

namespace Quests
{
    public class QuestFactory
    {
        private DiContainer container;
        private QuestStorage questStorage;
        public QuestStorage Storage => questStorage;

        public QuestFactory(DiContainer container, QuestStorage questStorage)
        {
            this.container = container;
            this.questStorage = questStorage;
        }

        public ResettableQuestData GetResettableQuestData(Type type)
        {
            return questStorage.GetData(type);
        }

        /// <summary>
        /// Type.GetType needs an assembly-qualified name unless the type lives in the calling
        /// assembly or mscorlib.
        /// </summary>
        public IMission Create(ResettableQuestData questData)
        {
            try
            {
                QuestSettings settings = questStorage.GetSettings(questData.Type);
                IMission quest =
                    (IMission) (container.Instantiate(System.Type.GetType(questData.Type), new object[] {settings, questData}));
                return quest;

            }
            catch (Exception e)
            {
                Debug.LogError("Cant create quest from type: "+questData.Type);
                Debug.LogException( e);
            }

            return null;
        }
        
        /// <summary>
        /// The data is looked up by type, but the class that gets instantiated still comes from the
        /// data's Type string.
        /// </summary>
        public IMission Create(Type type)
        {
            try
            {
                ResettableData questData = questStorage.GetData(type);
                QuestSettings settings = questStorage.GetSettings(type);
                IMission quest =
                    (IMission) (container.Instantiate(System.Type.GetType(questData.Type), new object[] {settings, questData}));
                return quest;
            }
            catch (Exception e)
            {
                Debug.LogError("Cant create quest from type: "+type);
                Debug.LogException( e);
            }

            return null;
        }
    }
}
