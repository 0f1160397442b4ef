/*
 * A ScriptableObject asset that holds one settings object and one data template for each blessing
 * type, keyed by the type's full name. Both ResetValues and Scan use reflection over the executing
 * assembly to find blessing types, then pick each blessing's nested settings and data classes.
 * ResetValues rebuilds every collection from scratch. Scan keeps existing entries, drops null
 * settings and adds entries for types that are new. GetSettings returns the stored instance, while
 * GetData returns a fresh object of the stored data type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Blessings;
using Custom;
using Storages;
using UnityEngine;

[CreateAssetMenu(fileName = "newBlessingStorage", menuName = "Blessings/Storage", order = 0)]
public class BlessingStorage : BaseStorage
{
    /// <summary>
    /// SerializeReference lets the list keep each element's concrete nested settings type rather
    /// than only the BlessingSettings base.
    /// </summary>
    [SerializeReference] public List<BlessingSettings> EditorSettings = new List<BlessingSettings>();

    /// <summary>
    /// Every object added to EditorSettings is also added here under its blessing's key, so editing
    /// it in the list changes this entry.
    /// </summary>
    [field: SerializeField]
    [field: HideInInspector]
    public MySerializableDictionary<string, BlessingSettings> Settings { get; private set; } =
        new MySerializableDictionary<string, BlessingSettings>();

    [field: SerializeField]
    [field: HideInInspector]
    public MySerializableDictionary<string, BlessingData> Datas { get; private set; } =
        new MySerializableDictionary<string, BlessingData>();

    /// <summary>
    /// Discards all stored entries, including edited settings values, and recreates default objects
    /// for every blessing type found.
    /// </summary>
    private void ResetValues()
    {
        Settings?.Clear();
        Datas?.Clear();
        EditorSettings?.Clear();

        Settings = new MySerializableDictionary<string, BlessingSettings>();
        Datas = new MySerializableDictionary<string, BlessingData>();
        EditorSettings = new List<BlessingSettings>();
        
        // Enumerable.Range(1, 2) runs the type query twice, so each blessing type is visited
        // twice. The Contains checks below make the second pass add nothing.
        foreach (var type in Enumerable.Range(1, 2).SelectMany((i) => 
            Assembly.GetExecutingAssembly().GetTypes()
                .Where(type => IsAssignableToGenericType(type, typeof(Blessing<,>)))))
        {
            // Takes a nested class whose base chain contains ImprovementSettings. Without one, the
            // blessing gets a plain BlessingSettings.
            var objectType = FindTypeIn<ImprovementSettings>(type);
            
            if(objectType==null)
                objectType = typeof(BlessingSettings);
            
            var value = (BlessingSettings)Activator.CreateInstance(objectType);

            Debug.Log("Created type: " + value.GetType());
            
            if (!Settings.Contains(type.ToString()))
            {
                Settings.Add(type.ToString(), (BlessingSettings)value);

                // Fallback BlessingSettings objects stay out of EditorSettings; only instances of
                // a blessing's own settings subclass are listed for editing.
                if (value.GetType() != typeof(BlessingSettings))
                {
                    EditorSettings.Add((BlessingSettings)value);
                }
            }

            var dataType = FindTypeIn<BlessingData>(type);
            
            if(dataType==null)
                dataType = typeof(BlessingData);
            
            var dataValue = (BlessingData)Activator.CreateInstance(dataType);
                
            // The template records its blessing's full type name, which is the same string used as
            // its key.
            dataValue.Type = type.ToString();
                
            if (!Datas.Contains(type.ToString()))
            {
                Datas.Add(type.ToString(), dataValue);
            }
        }
    }

    /// <summary>
    /// Updates the collections in place: it removes null entries and adds missing blessing types,
    /// and existing settings keep their values.
    /// </summary>
    private void Scan()
    {
        var removed = 0;

        for (var i = EditorSettings.Count - 1; i >= 0; i--)
        {
            if (EditorSettings[i] == null)
            {
                EditorSettings.RemoveAt(i);
            }
        }

        // Walks backward so that a removal does not shift indexes still to be visited. The Datas
        // entry at the same position is removed too, which relies on both dictionaries holding
        // matching keys in the same order.
        for (var i = Settings.Count - 1; i >= 0; i--)
        {
            if (Settings.ElementAt(i).Value == null)
            {
                Settings.Remove(Settings.ElementAt(i));
                Datas.Remove(Datas.ElementAt(i));
                removed++;
            }
        }

        foreach (var type in Enumerable.Range(1, 2).SelectMany((i) => 
            Assembly.GetExecutingAssembly().GetTypes()
                .Where(type => IsAssignableToGenericType(type, typeof(Blessing<,>)))))
        {
            var objectType = FindTypeIn<ImprovementSettings>(type);

            if (objectType == null)
                objectType = typeof(BlessingSettings);

            var value = (BlessingSettings)Activator.CreateInstance(objectType);

            // Only types without a settings entry get a new one. A settings entry removed above
            // for being null therefore comes back here with default values.
            if (!Settings.Contains(type.ToString()))
            {
                Debug.Log("Created type: " + value.GetType());

                Settings.Add(type.ToString(), (BlessingSettings)value);

                if (value.GetType() != typeof(BlessingSettings))
                {
                    EditorSettings.Add((BlessingSettings)value);
                }
            }

            var dataType = FindTypeIn<BlessingData>(type);

            if (dataType == null)
                dataType = typeof(BlessingData);

            var dataValue = (BlessingData)Activator.CreateInstance(dataType);

            dataValue.Type = type.ToString();

            if (!Datas.Contains(type.ToString()))
            {
                Datas.Add(type.ToString(), dataValue);
            }
        }


        if (removed > 0)
        {
            Debug.Log(string.Format("Deleted: {0} Elements ", removed));
        }
    }

    public BlessingSettings GetSettings(Type type)
    {
        // Returns the shared stored instance, looked up by Type.ToString(), the same key that was
        // used when entries were added.
        return Settings[type.ToString()];
    }

    public BlessingSettings GetSettings(string type)
    {
        return Settings[type];
    }

    public BlessingData GetData(Type type)
    {
        var key = type.ToString();
        BlessingData data;

        // Only the stored entry's runtime type is used. A new default object of that type is
        // created and tagged with the key, so callers never receive the stored template itself.
        data = (BlessingData)Activator.CreateInstance(Datas[key].GetType());

        data.Type = key;
        
        return data;
    }

    public BlessingData GetData(string key)
    {
        BlessingData data;

        data = (BlessingData)Activator.CreateInstance(Datas[key].GetType());

        data.Type = key;

        return data;
    }

    /// <summary>
    /// Scans lookType's nested types for one that has T among its base types; T itself does not
    /// count, because the walk starts at the base. If several match, the last one enumerated wins,
    /// and null means none matched.
    /// </summary>
    private Type FindTypeIn<T>(Type lookType)
    {
        var sets = lookType.GetNestedTypes();
        Type selectedType = null;

        foreach (var set in sets)
        {
            if (GetTypeInParents<T>(set) == typeof(T))
            {
                selectedType = set;
            }
        }

        return selectedType;
    }

    /// <summary>
    /// Lists the concrete classes in MyType's assembly that derive from MyType.
    /// </summary>
    private List<Type> GetInheritedClasses(Type MyType)
    {
        return Assembly.GetAssembly(MyType).GetTypes()
            .Where(TheType => TheType.IsClass && !TheType.IsAbstract && TheType.IsSubclassOf(MyType)).ToList();
    }

    /// <summary>
    /// True if givenType, one of its interfaces or any base class is a constructed form of
    /// genericType. For example, ArtifactFromMonsterChenceBlessing matches Blessing&lt;,&gt;
    /// through its base class Blessing&lt;Settings, Data&gt;.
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
    /// Walks up from the base type and stops at T. It returns T when T is found and null when the
    /// chain ends, so comparing the result with typeof(T) tests membership.
    /// </summary>
    private Type GetTypeInParents<T>(Type type)
    {
        var value = type;

        while (value != null)
        {
            value = value.BaseType;
            if (value == typeof(T)) break;
        }

        return value;
    }
}
