/*
 * Saves and loads game progress and settings as BinaryFormatter files under the persistent data
 * path, and keeps in-memory caches of both. A manual game save updates the cached slot array,
 * writes the whole cache on a background thread and blocks overlapping writes. Saves that arrive
 * during a write are retried two seconds later. Auto saves write the same cache to an auto-save
 * file. Loading reads the main file and falls back through the three auto-save files if
 * deserialization fails. Init has to run before anything reads Paths, and Start before the async
 * save methods are called, since the subjects drop values that have no subscriber.
 */
using UnityEngine;
using TelraRix;
using System;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using UniRx;
using Zenject;
using System.Collections.Generic;
using System.Linq;
using Architecture.Common;
using Models.Memento;
using SolidUtilities.Extensions;

namespace Architecture
{
    public class SaveManager : MonoBehaviour
    {
        /// <summary>
        /// isDataOk is false only when the main file and all three auto saves fail. A null saveData
        /// with isDataOk true means there is no main file.
        /// </summary>
        public struct LoadedData
        {
            public readonly bool isDataOk;
            public readonly SaveData saveData;

            public LoadedData(bool isDataOk, SaveData saveData)
            {
                this.isDataOk = isDataOk;
                this.saveData = saveData;
            }
        }

        public struct SaveSettings
        {
            public GameData GameData;
            public SaveType SaveType;

            public SaveSettings(GameData gameData, SaveType saveType)
            {
                GameData = gameData;
                SaveType = saveType;
            }
        }

        public enum SaveType
        {
            Main,
            Settings,
            Auto1,
            Auto2,
            Auto3
        }
        
        /// <summary>
        /// Holds saves that arrived while a write was running. Start feeds them back into OnSave
        /// after a delay.
        /// </summary>
        private Subject<SaveSettings> OnAdditionalSave = new Subject<SaveSettings>();
        private Subject<SaveSettings> OnSave = new Subject<SaveSettings>();
        private Subject<SaveSettings> OnAutoSave = new Subject<SaveSettings>();

        private static readonly Dictionary<SaveType, string> RawPaths = new Dictionary<SaveType, string>()
        {
            {SaveType.Main, "/gameData.sv"},
            {SaveType.Auto1, "/autoSave1.sv"},
            {SaveType.Auto2, "/autoSave2.sv"},
            {SaveType.Auto3, "/autoSave3.sv"},
            {SaveType.Settings, "/settings.sv"}
        };
        /// <summary>
        /// Sets the length of the slot array made in UpdateCache. A GameData.SaveSlot outside 0 to
        /// 3 throws there.
        /// </summary>
        public const int MaxSaveSlots = 4;
        /// <summary>
        /// True from the start of a manual write until its completion is observed on the main
        /// thread.
        /// </summary>
        private bool isSaveBlocked;
        public int SaveSlot;
        public bool IsMapReversed;
        private bool IsSaveExist(string path) => File.Exists(path);
        private SaveData cachedSaveGameData;
        private SettingsData cachedSaveSettingsData;
        /// <summary>
        /// Static, and rebuilt by every Init call.
        /// </summary>
        private static Dictionary<SaveType, string> Paths;


        [Inject]
        private void Init()
        {
            // Joins each relative name with persistentDataPath, so Main becomes persistentDataPath
            // + "/gameData.sv".
            Paths = new Dictionary<SaveType, string>()
            {
                {SaveType.Main, Application.persistentDataPath + RawPaths[SaveType.Main]},
                {SaveType.Auto1, Application.persistentDataPath + RawPaths[SaveType.Auto1]},
                {SaveType.Auto2, Application.persistentDataPath + RawPaths[SaveType.Auto2]},
                {SaveType.Auto3, Application.persistentDataPath + RawPaths[SaveType.Auto3]},
                {SaveType.Settings, Application.persistentDataPath + RawPaths[SaveType.Settings]}
            };
        }

        private void Start()
        {
            // DontDestroyOnLoad only works for root GameObjects, so the object is detached first.
            transform.SetParent(null);
            DontDestroyOnLoad(this);

            OnSave
                .Do(settings =>
                {
                    // The cache is updated even for blocked saves, so the write already running or
                    // the deferred retry carries this data.
                    UpdateCache(settings);

                    if (isSaveBlocked)
                    {
                        // The blocked save is re-sent through OnAdditionalSave and reaches OnSave
                        // again after the 2-second timer below.
                        OnAdditionalSave.OnNext(settings);
                    }
                })
                .Where(_ => !isSaveBlocked)
                .Do(_ =>
                {
                    isSaveBlocked = true;
                })
                .SelectMany(settings =>
                {
                    // Observable.Start runs the write off the main thread. First completes the
                    // inner stream after its single value.
                    return Observable.Start(() =>
                    {
                        SaveCache(Paths[settings.SaveType]);
                    })
                        .First();
                })
                .ObserveOnMainThread()
                .Subscribe(_ =>
                {
                    // Unblocks only after the write has finished and been moved back to the main
                    // thread.
                    isSaveBlocked = false;
                })
                .AddTo(this);

            // Auto saves are skipped while nothing is cached. They neither check nor set
            // isSaveBlocked, so they can overlap a manual write.
            OnAutoSave.Where(_ => cachedSaveGameData != null)
                .SelectMany(settings =>
                {
                    return Observable.Start(() =>
                    {
                        SaveCache(Paths[settings.SaveType]);
                    })
                        .First();
                })
                .ObserveOnMainThread()
                .Subscribe(_ => {})
                .AddTo(this);

            // Each deferred save waits two seconds and then goes back into OnSave. There it is
            // written if no write is running, or deferred again.
            OnAdditionalSave.SelectManyFirst(data => Observable.Timer(TimeSpan.FromSeconds(2))
                    .Select(_ => data)
                    .First())
                .Subscribe(OnSave)
                .AddTo(this);
        }

        public void SaveGameDataAsync(SaveSettings settings)
        {
            OnSave.OnNext(settings);
        }

        public void SaveAutoGameDataAsync(SaveSettings settings)
        {
            OnAutoSave.OnNext(settings);
        }

        private void UpdateCache(SaveSettings settings)
        {
            if (cachedSaveGameData != null)
            {
                // Only this slot is replaced; the other cached slots keep their data.
                cachedSaveGameData.GameData[settings.GameData.SaveSlot] = settings.GameData;
            }
            else
            {
                // With no cache yet, a new array holds only this slot and the other slots start
                // null.
                var arr = new GameData[MaxSaveSlots];
                arr[settings.GameData.SaveSlot] = settings.GameData;
                cachedSaveGameData = new SaveData(arr);
            }
        }

        private void SaveCache(string path)
        {
            MyDebug.LogBlue("Saving Game Data in slot ...");
            // Runs on a background thread and serializes the cached slot array to the chosen path.
            SaveOnDisk(path, new SaveData(cachedSaveGameData.GameData));
        }

        /// <summary>
        /// For each trigger, emits false as the trigger arrives and true once that background
        /// settings write has finished on the main thread.
        /// </summary>
        public IObservable<bool> SaveSettingsDataAsync(IObservable<Unit> source)
        {
            var saveAsync = source.SelectMany(_ => Observable.Start(() =>
                {
                    // The current settings are read from SettingsManager on the background thread,
                    // at write time.
                    SaveSettingsData(SettingsManager.Instance.GetSettingsData());
                }));

            return Observable.Merge(
                saveAsync.ObserveOnMainThread()
                    .SelectTo(true),
                source.SelectTo(false));
        }
        
        public void SaveSettingsData(SettingsData settingsData)
        {
            MyDebug.LogBlue("Saving Settings Data...");

            SaveOnDisk(Paths[SaveType.Settings], settingsData);

            cachedSaveSettingsData = settingsData;
        }

        /// <summary>
        /// FileMode.Create truncates or creates the file. Exceptions go to analytics and are not
        /// rethrown, so callers get no failure signal.
        /// </summary>
        private static void SaveOnDisk(string path, object data)
        {
            try
            {
                using var stream = new FileStream(path, FileMode.Create, FileAccess.Write);

                var formatter = new BinaryFormatter { SurrogateSelector = new TypeSurrogate() };
                formatter.Serialize(stream, data);

                stream.Close();

                MyDebug.LogBlue($"Saved in {path}!");
            }
            catch (Exception e)
            {
                EventManager.SendSaveCatchError(e.Message, e.StackTrace);
            }
        }

        /// <summary>
        /// Runs LoadData on a background thread for each trigger and delivers the result on the
        /// main thread.
        /// </summary>
        public IObservable<LoadedData> LoadAsync(IObservable<Unit> source)
        {
            return source.SelectMany(_ => Observable.Start(LoadData))
                .ObserveOnMainThread();
        }

        public SettingsData LoadSettings()
        {
            // The cache is returned without touching disk. A damaged file caches null, so the next
            // call reads the file again.
            if (cachedSaveSettingsData != null)
            {
                return cachedSaveSettingsData;
            }
            
            var path = Paths[SaveType.Settings];

            if (IsSaveExist(path))
            {
                using var stream = new FileStream(path, FileMode.Open, FileAccess.Read);
                
                var formatter = new BinaryFormatter { SurrogateSelector = new TypeSurrogate() };
                SettingsData data;

                try
                {
                    // The as cast gives null, without throwing, when the file holds a different
                    // type.
                    data = formatter.Deserialize(stream) as SettingsData;
                }
                catch (Exception)
                {
                    data = null;
                    Debug.LogWarning("Settings Save data is damaged");
                }

                stream.Close();

                MyDebug.LogBlue($"Loaded Settings in {path}");
                cachedSaveSettingsData = data;
                return data;
            }

            // Null means no settings file exists.
            return null;
        }


        public LoadedData LoadData()
        {
            if (cachedSaveGameData != null)
            {
                return new LoadedData(true, cachedSaveGameData);
            }

            var path = Paths[SaveType.Main];
            
            // The auto-save fallback runs only when the main file exists but fails to load. A
            // missing main file skips it.
            if (IsSaveExist(path))
            {
                using var stream = new FileStream(path, FileMode.Open, FileAccess.Read);
                
                var formatter = new BinaryFormatter { SurrogateSelector = new TypeSurrogate() };
                SaveData data;
                var isDataOk = true;

                try
                {
                    data = formatter.Deserialize(stream) as SaveData;
                }
                catch (Exception)
                {
                    Debug.LogWarning("Main Save data is damaged");
                    Debug.LogWarning("Try load autoSaves...");
                        
                    // Tries Auto1, then Auto2, then Auto3 with the same formatter. A missing auto
                    // file throws, is caught, and the next one is tried.
                    try
                    {
                        using (var stream1 = new FileStream(Paths[SaveType.Auto1], FileMode.Open, FileAccess.Read))
                        {
                            data = formatter.Deserialize(stream1) as SaveData;
                        }
                    }
                    catch (Exception)
                    {
                        Debug.LogWarning("AutoSave data 1 is damaged");
                        Debug.LogWarning("Try load autoSave 2...");

                        try
                        {
                            using (var stream2 = new FileStream(Paths[SaveType.Auto2], FileMode.Open, FileAccess.Read))
                            {
                                data = formatter.Deserialize(stream2) as SaveData;
                            }
                        }
                        catch (Exception)
                        {
                            Debug.LogWarning("AutoSave data 2 is damaged");
                            Debug.LogWarning("Try load autoSave 3...");
                            
                            try
                            {
                                using (var stream3 = new FileStream(Paths[SaveType.Auto3], FileMode.Open,
                                    FileAccess.Read))
                                {
                                    data = formatter.Deserialize(stream3) as SaveData;
                                }
                            }
                            catch (Exception)
                            {
                                Debug.LogWarning("AutoSave data 3 is damaged");
                                
                                data = null;
                                // This is the only path that reports the data as not OK.
                                isDataOk = false;
                            }
                        }
                    }
                }
                
                stream.Close();

                MyDebug.LogBlue(isDataOk ? $"Loaded in {path}" : $"Corrupted all saves in {path}");

                // Checked again because LoadData can run on a background thread through LoadAsync
                // while a save fills the cache.
                if (cachedSaveGameData == null)
                {
                    cachedSaveGameData = data;
                }

                return new LoadedData(isDataOk, data);
            }

            Debug.LogWarning($"Save file not found in {path}");
            // A missing main file counts as valid with no data.
            return new LoadedData(true, null);
        }

        /// <summary>
        /// Clears only the game cache; the cached settings remain.
        /// </summary>
        public void ClearCache()
        {
            cachedSaveGameData = null;
        }

        public IObservable<bool> DeleteAllAsync(IObservable<Unit> source)
        {
            // Unlike the other async methods, DeleteAll is scheduled on the main thread.
            var deleteAsync = source.SelectMany(_ => Observable.Start(DeleteAll, Scheduler.MainThread))
                .SelectTo(true);
                
            return Observable.Merge(
                deleteAsync.ObserveOnMainThread(),
                source.SelectTo(false));
        }

        public IObservable<bool> DeleteGameDataAsync(IObservable<int> source)
        {
            // DeleteGameData runs on a background thread for each slot index received.
            var deleteAsync = source.SelectMany(x => Observable.Start(() =>
                {
                    DeleteGameData(x);
                })
                .SelectTo(true));
            
            return Observable.Merge(
                deleteAsync.ObserveOnMainThread()
                    .SelectTo(true),
                source.SelectTo(false));
        }

        public void DeleteGameData(int slot)
        {
            // LoadData prefers the cache, so the rewritten main file is built from the in-memory
            // slots when they exist.
            var data = LoadData().saveData;
            
            if (data == null)
            {
                return;
            }

            var gameData = data.GameData;

            if (gameData == null)
            {
                Debug.LogWarning($"Game data not found in {slot}");
                return;
            }

            // A slot index outside the array bounds throws here.
            gameData[slot] = null;

            var newData = new SaveData(gameData);

            MyDebug.LogBlue($"Deleted in slot {slot}");

            // Only the main file is rewritten; the auto-save files still hold the slot.
            SaveOnDisk(Paths[SaveType.Main], newData);

            cachedSaveGameData = newData;
        }
        
        public void DeleteAll()
        {
            cachedSaveGameData = null;
            // Also wipes every PlayerPrefs key. The settings file and settings cache are left in
            // place.
            PlayerPrefs.DeleteAll();
            
            if (File.Exists(Paths[SaveType.Main]))
            {
                File.Delete(Paths[SaveType.Main]);

                MyDebug.LogBlue($"Deleted in {Paths[SaveType.Main]}");
            }
            else
            {
                Debug.LogWarning($"Deleted file not found in {Paths[SaveType.Main]}");
            }
            
            if (File.Exists(Paths[SaveType.Auto1]))
            {
                File.Delete(Paths[SaveType.Auto1]);

                MyDebug.LogBlue($"Deleted Auto 1 in {Paths[SaveType.Auto1]}");
            }
            else
            {
                Debug.LogWarning($"Auto Deleted file 1 not found in {Paths[SaveType.Auto1]}");
            }
            
            if (File.Exists(Paths[SaveType.Auto2]))
            {
                File.Delete(Paths[SaveType.Auto2]);

                MyDebug.LogBlue($"Deleted Auto 2 in {Paths[SaveType.Auto2]}");
            }
            else
            {
                Debug.LogWarning($"Auto Deleted file 2 not found in {Paths[SaveType.Auto2]}");
            }
            
            if (File.Exists(Paths[SaveType.Auto3]))
            {
                File.Delete(Paths[SaveType.Auto3]);

                MyDebug.LogBlue($"Deleted Auto 3 in {Paths[SaveType.Auto3]}");
            }
            else
            {
                Debug.LogWarning($"Auto Deleted file 3 not found in {Paths[SaveType.Auto3]}");
            }
        }

    }
}
