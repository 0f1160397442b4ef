/*
 * Finds each type in the executing assembly that derives from or implements Buff<,>, and keeps one
 * settings object and one data template for it, both keyed by the type's full name. ResetValues
 * rebuilds both dictionaries from scratch. Scan drops entries with a null value and then adds any
 * buff type still missing. Both take the settings and data classes from the buff's nested types
 * and fall back to plain BuffSettings and BuffData.
 */
namespace Storages
{
    using Buffs;
    using Custom;
    using System.Collections.Generic;
    using System.Linq;
    using System;
    using System.Reflection;
    using UnityEngine;

    [CreateAssetMenu(fileName = "newBuffStorage", menuName = "Buffs/Storage", order = 0)]
    public class BuffStorage : BaseStorage
    {
        /// <summary>
        /// Keys come from Type.ToString(), the namespace-qualified name, so lookups must use that
        /// same form; hidden from the inspector.
        /// </summary>
        [field: SerializeField] [field: HideInInspector]
        public MySerializableDictionary<string, BuffSettings> Settings { get; private set; } =
            new MySerializableDictionary<string, BuffSettings>();
        
        /// <summary>
        /// Uses the same keys as Settings; GetData reads only the runtime class of each value.
        /// </summary>
        [field: SerializeField] [field: HideInInspector]
        public MySerializableDictionary<string, BuffData> Datas { get; private set; } =
            new MySerializableDictionary<string, BuffData>();

        /// <summary>
        /// Holds only settings whose class is a subclass of BuffSettings, the same instances as in
        /// Settings; SerializeReference lets Unity keep each one by its actual class.
        /// </summary>
        [SerializeReference]
        public List<BuffSettings> EditorSettings = new List<BuffSettings>();
    
        private void ResetValues()
        {
            Settings?.Clear();
            Datas?.Clear();
            EditorSettings?.Clear();
            Settings = new MySerializableDictionary<string, BuffSettings>();
            Datas = new MySerializableDictionary<string, BuffData>();
            EditorSettings = new List<BuffSettings>();
            // Range(1, 2) is crossed with the type list, so each buff type is visited twice; the
            // Contains checks are what keep the second visit from adding again.
            foreach (var type in
                from i in Enumerable.Range(1, 2)
                from type in Assembly.GetExecutingAssembly().GetTypes()
                where IsAssignableToGenericType(type, typeof(Buff<,>))
                select type)
            {
                // The last nested type whose base chain reaches ImprovementSettings decides the
                // settings class; otherwise plain BuffSettings is used.
                var settingsType = FindTypeIn<ImprovementSettings>(type);
                if (settingsType == null)
                {
                    settingsType = typeof(BuffSettings);
                }
                var settings = (BuffSettings)Activator.CreateInstance(settingsType);
                Debug.Log("Created type: " + settings.GetType());
                if (!Settings.Contains(type.ToString()))
                {
                    Settings.Add(type.ToString(), settings);
                    if (settings.GetType() != typeof(BuffSettings))
                    {
                        EditorSettings.Add(settings);
                    }
                }
            
                var dataType = FindTypeIn<BuffData>(type);

                if (dataType == null)
                {
                    dataType = typeof(BuffData);
                }
                var data = (BuffData)Activator.CreateInstance(dataType);
                data.Type = type.ToString();
                if (!Datas.Contains(type.ToString()))
                {
                    Datas.Add(type.ToString(), data);
                }
            }


        
        }

        /// <summary>
        /// Repairs the storage without rebuilding it: existing entries keep their objects, null
        /// ones go, and missing buff types get new default objects.
        /// </summary>
        private void Scan()
        {
            var editorSettingsCounter = 0;
            for (var i = EditorSettings.Count - 1; i >= 0; i--)
            {
                if (EditorSettings[i] == null)
                {
                    EditorSettings.RemoveAt(i);
                }
            }
            // Runs backwards so a removal never shifts an index not yet visited; removing the
            // Datas pair at the same index assumes both dictionaries list their entries in the
            // same order.
            for (var i = Settings.Count - 1; i >= 0; i--)
            {
                if (Settings.ElementAt(i).Value == null)
                {
                    Settings.Remove(Settings.ElementAt(i));
                    Datas.Remove(Datas.ElementAt(i));
                    editorSettingsCounter++;
                }
            }

            foreach (var type in
                from i in Enumerable.Range(1, 2)
                from type in Assembly.GetExecutingAssembly().GetTypes()
                where IsAssignableToGenericType(type, typeof(Buff<,>))
                select type)
            {
                var settingsType = FindTypeIn<ImprovementSettings>(type);
                if (settingsType == null)
                {
                    settingsType = typeof(BuffSettings);
                }
                var settings = (BuffSettings)Activator.CreateInstance(settingsType);

                if (!Settings.Contains(type.ToString()))
                {
                    Debug.Log("Created type: " + type);
                    Settings.Add(type.ToString(), settings);
                    if (settings.GetType() != typeof(BuffSettings))
                    {
                        EditorSettings.Add(settings);
                    }
                }
            
                var dataType = FindTypeIn<BuffData>(type);

                if (dataType == null)
                {
                    dataType = typeof(BuffData);
                }
                var data = (BuffData)Activator.CreateInstance(dataType);
                data.Type = type.ToString();
                if (!Datas.Contains(type.ToString()))
                {
                    Datas.Add(type.ToString(), data);
                }
            }

            if (editorSettingsCounter > 0)
            {
                Debug.Log($"Deleted: {editorSettingsCounter} Elements ");
            }
        
        }

        public BuffSettings GetSettings(Type type)
        {
            // Works only for types already scanned, since the key must match the stored
            // Type.ToString() name.
            return Settings[type.ToString()];
        }
        public BuffSettings GetSettings(string type)
        {
            return Settings[type];
        }

        /// <summary>
        /// Builds a fresh default instance of the stored data's class instead of returning the
        /// template, so each caller gets its own object; only Type is filled in.
        /// </summary>
        public BuffData GetData(Type type)
        {
            var str = type.ToString();
            var data = (BuffData)Activator.CreateInstance(Datas[str].GetType());
            data.Type = str;
            return data;
        }

        /// <summary>
        /// Returns the last public nested type of lookType that has T somewhere among its base
        /// classes, or null; a nested type that is T itself does not count.
        /// </summary>
        private Type FindTypeIn<T>(Type lookType)
        {
            var types = lookType.GetNestedTypes();
            Type settingsType = null;
            foreach (var type in types)
            {
                var parentTypesOfSettings = GetTypeInParents<T>(type);
                if (parentTypesOfSettings == typeof(T))
                {
                    settingsType = type;
                }
            }

            return settingsType;
        }

        private List<Type> GetInheritedClasses(Type MyType)
        {
            return Assembly.GetAssembly(MyType).GetTypes()
                .Where(TheType =>
                    TheType.IsClass &&
                    !TheType.IsAbstract &&
                    TheType.IsSubclassOf(MyType))
                .ToList();
        }
        
        /// <summary>
        /// Checks interfaces, then the type itself, then recurses up the base chain. Example: for
        /// class X : Buff&lt;A, B&gt;, X fails both checks, but its base has definition
        /// Buff&lt;,&gt;, so the result is true.
        /// </summary>
        bool IsAssignableToGenericType(Type givenType, Type genericType)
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
        /// Starts at the base of type, not type itself, and returns T once met, or null when the
        /// chain ends.
        /// </summary>
        private Type GetTypeInParents<T>(Type type)
        {
            var parentType = type;
            while (parentType != null)
            {
                parentType = parentType.BaseType;
                if (parentType == typeof(T))
                {
                    break;
                }
            }
            return parentType;
        }
    }
}
