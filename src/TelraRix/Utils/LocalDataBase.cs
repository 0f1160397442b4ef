/*
 * Base class for singleton data objects kept as JSON files. A subclass names its file with
 * DataPathAttribute. Instance creates the object and loads it from disk on first use. Save
 * serializes the whole object with LitJson and writes it to the persistent data path or the
 * temporary cache path, depending on IsPersistent. Members marked JsonIgnore are left out of the
 * file.
 */
using System;
using System.IO;
using LitJson;
using System.Reflection;
using UnityEngine;

namespace TelraRix.Utils
{
    public class DataPathAttribute : Attribute
    {
        public string Path { get; private set; }
        public DataPathAttribute(string path)
        {
            Path = path;
        }
    }

    /// <summary>
    /// The self-referencing constraint types Instance as the subclass, and each closed TData gets
    /// its own static instance field.
    /// </summary>
    public abstract class LocalDataBase<TData> where TData : LocalDataBase<TData>, new()
    {
        [JsonIgnore] protected string filePath;

        [JsonIgnore]
        protected virtual string FilePath
        {
            get
            {
                // A null value means the attribute has not been looked up yet; when the attribute
                // is missing the result is the empty string, so the reflection scan runs once.
                if (filePath == null)
                {
                    filePath = string.Empty;
                    foreach (object attr in typeof(TData).GetCustomAttributes(true))
                    {
                        if (attr is DataPathAttribute)
                        {
                            filePath = (attr as DataPathAttribute).Path;
                            break;
                        }
                    }
                }
                return filePath;
            }
        }

        [JsonIgnore] 
        protected string DataPath => IsPersistent? Application.persistentDataPath : Application.temporaryCachePath;

        [JsonIgnore] public abstract bool IsPersistent { get; }

        /// <summary>
        /// One cached object per TData type, created on first access.
        /// </summary>
        static TData instance;

        public static TData Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new TData();
                    // A failed Load still keeps the new object, so a missing or unreadable file
                    // leaves the default field values.
                    instance.Load();
                }
                return instance;
            }
        }

        public virtual void Save()
        {
            var json = JsonMapper.ToJson(this);
            WriteToFile(json);
        }

        /// <summary>
        /// Returns false when no file name is declared, when the file does not exist, or when
        /// parsing throws; only the first and last cases are logged.
        /// </summary>
        public bool Load()
        {
            if (string.IsNullOrEmpty(FilePath))
            {
                Debug.Log($"Can't get data path for {typeof(TData)} which should be defined in the DataPath attribute of the class");
                return false;
            }

            string json = ReadFromFile();
            if (json == null)
            {
                return false;
            }

            // Parse errors are caught and logged, and do not escape to the caller of Instance.
            try
            {
                JsonMapper.ToObject(json, this);
                return true;
            }
            catch (Exception e)
            {
                Debug.Log($"Failed to parse {typeof(TData)} cached data:\n" + e);
                return false;
            }
        }

        protected virtual void WriteToFile(string text)
        {
            File.WriteAllText(DataPath + "/" + FilePath, text);
        }

        protected virtual string ReadFromFile()
        {
            // The path is the chosen base directory, a "/" and the declared file name.
            string path = DataPath + "/" + FilePath;
            if (!File.Exists(path))
            {
                return null;
            }
            return File.ReadAllText(DataPath + "/" + FilePath);
        }
    }
}
