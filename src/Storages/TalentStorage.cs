/*
 * Keeps a ScriptableObject registry of talent settings and talent data, keyed by each talent
 * type's ToString form. ResetValues and Scan both reflect over the executing assembly for types
 * tied to the generic Talent<,> through a base class or interface. For each one they use a nested
 * subclass of ImprovementSettings or TalentData when present, or otherwise the base TalentSettings
 * or TalentData. ResetValues starts from empty collections, while Scan first drops entries whose
 * settings are null and then adds only keys not yet present.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Custom;
using UnityEngine;

namespace Storages {
    [CreateAssetMenu(fileName = "newTalentStorage", menuName = "Talents/Storage", order = 0)]
    public class TalentStorage : BaseStorage {
        /// <summary>
        /// Holds the same settings instances as Settings, but only for talents with a dedicated
        /// settings class. SerializeReference keeps their concrete types when serialized.
        /// </summary>
        [SerializeReference] public List<Talents.TalentSettings> EditorSettings = new();

        private void ResetValues() {
            // The existing collections are emptied and then swapped for new ones, so a rebuild
            // never merges with earlier content.
            Settings?.Clear();
            Datas?.Clear();
            EditorSettings?.Clear();

            Settings = new MySerializableDictionary<string, Talents.TalentSettings>();
            Datas = new MySerializableDictionary<string, Talents.TalentData>();
            EditorSettings = new List<Talents.TalentSettings>();

            var assembly = Assembly.GetExecutingAssembly();

            // The range makes the sequence list every matching type twice, and the Contains checks
            // keep the first entry for each key.
            var types = Enumerable.Range(1, 2)
                .SelectMany(i => assembly.GetTypes()
                    .Where(type => IsAssignableToGenericType(type, typeof(Talents.Talent<,>))));

            foreach (var type in types) {
                var settingsType = FindTypeIn<Custom.ImprovementSettings>(type);
                if (settingsType == null) {
                    settingsType = typeof(Talents.TalentSettings);
                }

                var settings = (Talents.TalentSettings) Activator.CreateInstance(settingsType);
                Debug.Log("Created type: " + settings.GetType());
                if (!Settings.Contains(type.ToString())) {
                    Settings.Add(type.ToString(), settings);
                    // Talents that fall back to the base TalentSettings are kept out of
                    // EditorSettings.
                    if (settings.GetType() != typeof(Talents.TalentSettings)) {
                        EditorSettings.Add(settings);
                    }
                }


                var dataType = FindTypeIn<Talents.TalentData>(type);
                if (dataType == null) {
                    dataType = typeof(Talents.TalentData);
                }

                var data = (Talents.TalentData) Activator.CreateInstance(dataType);
                // Each data object records the key it is stored under.
                data.Type = type.ToString();
                if (!Datas.Contains(type.ToString())) {
                    Datas.Add(type.ToString(), data);
                }
            }
        }

        private void Scan() {
            var count = 0;
            for (var i = EditorSettings.Count - 1; i >= 0; i--) {
                if (EditorSettings[i] == null) {
                    EditorSettings.RemoveAt(i);
                }
            }

            // The loop runs backward so removing an entry does not skip the next one. The matching
            // Datas entry is taken by the same position, so both collections must keep their keys
            // in the same order.
            for (var i = Settings.Count - 1; i >= 0; i--) {
                if (Settings.ElementAt(i).Value == null) {
                    Settings.Remove(Settings.ElementAt(i));
                    // Each removed pair counts once toward the deleted total logged at the end.
                    Datas.Remove(Datas.ElementAt(i));
                    count++;
                }
            }

            var assembly = Assembly.GetExecutingAssembly();

            var types = Enumerable.Range(1, 2)
                .SelectMany(i => assembly.GetTypes()
                    .Where(type => IsAssignableToGenericType(type, typeof(Talents.Talent<,>))));

            foreach (var type in types) {
                var settingsType = FindTypeIn<Custom.ImprovementSettings>(type);
                if (settingsType == null) {
                    settingsType = typeof(Talents.TalentSettings);
                }

                var settings = (Talents.TalentSettings) Activator.CreateInstance(settingsType);
                // A settings instance is built for every type, but it is stored and logged only
                // when the key is new.
                if (!Settings.Contains(type.ToString())) {
                    Debug.Log("Created type: " + settings.GetType());
                    Settings.Add(type.ToString(), settings);
                    if (settings.GetType() != typeof(Talents.TalentSettings)) {
                        EditorSettings.Add(settings);
                    }
                }


                var dataType = FindTypeIn<Talents.TalentData>(type);
                if (dataType == null) {
                    dataType = typeof(Talents.TalentData);
                }

                var data = (Talents.TalentData) Activator.CreateInstance(dataType);
                data.Type = type.ToString();
                if (!Datas.Contains(type.ToString())) {
                    Datas.Add(type.ToString(), data);
                }
            }

            if (count > 0) {
                Debug.Log($"Deleted: {count} Elements ");
            }
        }

        /// <summary>
        /// Unity serializes the backing field while HideInInspector keeps it out of the inspector.
        /// </summary>
        [field: SerializeField]
        [field: HideInInspector]
        public MySerializableDictionary<string, Talents.TalentSettings> Settings { get; private set; } = new();


        [field: SerializeField]
        [field: HideInInspector]
        public MySerializableDictionary<string, Talents.TalentData> Datas { get; private set; } = new();

        /// <summary>
        /// Looks up with the same Type.ToString() key that the builders use.
        /// </summary>
        public Talents.TalentSettings GetSettings(Type type) {
            return Settings[type.ToString()];
        }

        public Talents.TalentSettings GetSettings(string type) {
            return Settings[type];
        }

        public Talents.TalentData GetData(Type type) {
            var key = type.ToString();
            // Each call builds a new default object of the stored entry's runtime type, so no
            // values from the stored data are copied across; only Type is filled in.
            Talents.TalentData value = (Talents.TalentData) Activator.CreateInstance(Datas[key].GetType());
            value.Type = key;
            return value;
        }

        public Talents.TalentData GetData(string key) {
            Talents.TalentData value = (Talents.TalentData) Activator.CreateInstance(Datas[key].GetType());
            value.Type = key;
            return value;
        }

        /// <summary>
        /// Only public nested types are examined. A later match overwrites an earlier one, and null
        /// is returned if none derives from T.
        /// </summary>
        private Type FindTypeIn<T>(Type lookType) {
            var types = lookType.GetNestedTypes();
            Type subType = null;


            foreach (var type in types) {
                // The ancestor walk skips the type itself. For example, nested Data : TalentData
                // matches at the first step, and a class without TalentData among its ancestors
                // reaches null and is not chosen.
                if (GetTypeInParents<T>(type) == typeof(T)) {
                    subType = type;
                }
            }

            return subType;
        }

        private List<Type> GetInheritedClasses(Type MyType) {
            return Assembly.GetAssembly(MyType).GetTypes()
                .Where(TheType => TheType.IsClass && !TheType.IsAbstract && TheType.IsSubclassOf(MyType))
                .ToList();
        }

        /// <summary>
        /// Returns true as soon as any implemented interface, the type itself or any base type has
        /// genericType as its generic definition. Recursion ends when BaseType becomes null.
        /// </summary>
        bool IsAssignableToGenericType(Type givenType, Type genericType) {
            var interfaceTypes = givenType.GetInterfaces();

            foreach (var it in interfaceTypes) {
                if (it.IsGenericType && it.GetGenericTypeDefinition() == genericType)
                    return true;
            }

            if (givenType.IsGenericType && givenType.GetGenericTypeDefinition() == genericType)
                return true;

            Type baseType = givenType.BaseType;
            if (baseType == null) return false;

            return IsAssignableToGenericType(baseType, genericType);
        }

        Type GetTypeInParents<T>(Type type) {
            Type pref = type;

            while (pref != null) {
                pref = pref.BaseType;
                if (pref == typeof(T)) {
                    break;
                }
            }

            return pref;
        }
    }
}
