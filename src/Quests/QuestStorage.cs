/*
 * ScriptableObject that stores a settings object and a resettable data template for each quest
 * type found in the executing assembly, keyed by the type's full name. Scan prunes null entries,
 * then finds each class derived from Quest<,>. It builds that class's settings from a nested
 * QuestSettings subclass, or a fallback, and its data from a nested ResettableQuestData subclass,
 * or ResettableData, adding each only under a new key. GetData returns a fresh instance of the
 * stored data's type, not the stored object.
 */
using UnityEngine;
using System.Linq;
using Custom;
using System;
using System.Reflection;
using System.Collections.Generic;

namespace Quests
{
    [CreateAssetMenu(fileName = "QuestStorage", menuName = "Quests/Storage")]
    public class QuestStorage : Storages.BaseStorage
    {
        [field: HideInInspector]
        [field: SerializeField]
        public MySerializableDictionary<string, QuestSettings> Settings { get; private set; } = new();

        [field: HideInInspector]
        [field: SerializeField]
        public MySerializableDictionary<string, ResettableQuestData> Datas { get; private set; } = new();

        [SerializeReference]
        public List<QuestSettings> EditorSettings = new();

        public QuestSettingAsset MainQuestSettingAsset;

        public QuestSettingAsset[] QuestSettingAssets;

        /// <summary>
        /// Clears before replacing, so anything still holding the old collections sees them empty.
        /// </summary>
        private void ResetValues()
        {
            Settings?.Clear();
            Datas?.Clear();
            EditorSettings?.Clear();
            Settings = new MySerializableDictionary<string, QuestSettings>();
            Datas = new MySerializableDictionary<string, ResettableQuestData>();
            EditorSettings = new List<QuestSettings>();
        }
        private void Scan()
        {
            int removedCount = 0;

            // Walks backwards so that removing an element does not shift indexes not yet visited.
            for (int i = EditorSettings.Count - 1; i >= 0; i--)
            {
                if (EditorSettings[i] == null)
                {
                    EditorSettings.RemoveAt(i);
                }
            }
            // A null setting removes the entry at the same position in both Settings and Datas,
            // which assumes the two list quest types in the same order.
            for (int i = Settings.Count - 1; i >= 0; i--)
            {
                if (Settings.ElementAt(i).Value == null)
                {
                    Settings.Remove(Settings.ElementAt(i));
                    Datas.Remove(Datas.ElementAt(i));
                    removedCount++;
                }
            }

            // Range(1, 2) makes the type scan run twice, and the Contains checks keep the second
            // pass from adding any key again.
            foreach (Type type in Enumerable.Range(1, 2)
                .SelectMany(i =>
                    Assembly.GetExecutingAssembly().GetTypes().Where(
                    type => IsAssignableToGenericType(type, typeof(Quests.Quest<,>))
                )))
            {
                Type settingsType = FindTypeIn<QuestSettings>(type);

                if (settingsType == null)
                {
                    settingsType = typeof(Settings);
                }
                Settings setting = (Settings)Activator.CreateInstance(settingsType);

                if (!Settings.Contains(type.ToString()))
                {
                    Debug.Log("Created type: " + setting.GetType());
                    Settings.Add(type.ToString(), setting);

                    if (setting != null && setting.Name != null)
                    {
                        EditorSettings.Add(setting);
                    }
                }
                Type resultType = FindTypeIn<ResettableQuestData>(type);

                if (resultType == null)
                {
                    resultType = typeof(ResettableData);
                }

                // A data instance is built and given its key on every pass, but it is stored only
                // when the type has no entry yet.
                ResettableData data = (ResettableData)Activator.CreateInstance(resultType);
                data.Type = type.ToString();

                if (!Datas.Contains(type.ToString()))
                {
                    Datas.Add(type.ToString(), data);
                }
            }

            if (removedCount > 0)
            {
                Debug.Log($"Deleted: {removedCount} Elements ");
            }
        }

        public QuestSettings GetSettings(System.Type type)
        {
            return Settings[type.ToString()];
        }

        public QuestSettings GetSettings(string type)
        {
            return Settings[type];
        }
        public ResettableData GetData(System.Type type)
        {
            string questType = type.ToString();
            // Returns a newly constructed object of the stored entry's runtime type, so callers
            // cannot alter the stored template.
            ResettableData data = (ResettableData)Activator.CreateInstance(Datas[questType].GetType());
            data.Type = questType;
            return data;
        }
        /// <summary>
        /// Returns the last nested type of lookType that inherits T somewhere up its base chain, or
        /// null if none does.
        /// </summary>
        private Type FindTypeIn<T>(Type lookType)
        {
            Type[] vs = lookType.GetNestedTypes();
            Type result = null;

            for (int i = 0; i < vs.Length; i++)
            {
                if (GetTypeInParents<T>(vs[i]) == typeof(T))
                {
                    result = vs[i];
                }
            }
            return result;
        }

        /// <summary>
        /// Checks the interfaces, then the type itself, then recurses through base classes. For
        /// class A : Quest&lt;X, Y&gt;, the base Quest&lt;X, Y&gt; has the definition
        /// Quest&lt;,&gt;, so it matches.
        /// </summary>
        private bool IsAssignableToGenericType(Type givenType, Type genericType)
        {
            var interfaceTypes = givenType.GetInterfaces();

            foreach (var it in interfaceTypes)
            {
                if (it.IsGenericType && it.GetGenericTypeDefinition() == genericType)
                    return true;
            }

            if (givenType.IsGenericType && givenType.GetGenericTypeDefinition() == genericType)
                return true;

            Type baseType = givenType.BaseType;
            if (baseType == null) return false;

            return IsAssignableToGenericType(baseType, genericType);
        }

        /// <summary>
        /// Starts at the base type, never the type itself, and returns T if T appears in the chain,
        /// or null once the chain ends.
        /// </summary>
        private Type GetTypeInParents<T>(Type type)
        {
            Type parent = type;

            while (parent != null)
            {
                parent = parent.BaseType;

                if (parent == typeof(T))
                {
                    break;
                }
            }

            return parent;
        }
    }
}
