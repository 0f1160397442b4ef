/*
 * Queues analytics events in a JSON-backed list and sends them in small batches. The first access
 * to Instance creates the singleton and runs Init, which records device details and starts a
 * coroutine on UniRx's MainThreadDispatcher. Send appends an event and saves the whole list under
 * a lock. Once per real-time second the coroutine looks at the front of the list, removing
 * finished events and sending idle ones. The static helpers build named events through
 * CreatePlayerEvent, which stamps device and build fields. State moves one way only, from NotInit
 * to Init to Shutdown.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using LitJson;
using TelraRix.Utils;
using UniRx;

namespace TelraRix
{
    public class EventManager
    {
        public static EventManager Instance
        {
            get
            {
                // Creation and Init happen on first access only; later calls return the same
                // object.
                if (instance == null)
                {
                    instance = new EventManager();
                    instance.Init();
                }
                return instance;
            }
        }
        /// <summary>
        /// Counts every event still in the list, whether waiting, in flight or finished but not yet
        /// removed.
        /// </summary>
        public int EventCount => PersistentData.Instance.Events.Count;
        public bool IsInit => state == State.Init;
        public string DeviceId => deviceId;
        public string DeviceModel => deviceModel;
        public string OperatingSystem => operatingSystem;
        /// <summary>
        /// Seconds between routine steps, measured in real time via WaitForSecondsRealtime, so time
        /// scale does not slow sending.
        /// </summary>
        static readonly float updateRoutineCycle = 1;
        /// <summary>
        /// Default cap on list positions handled per routine step; RoutineStep's parameter of the
        /// same name hides it inside that method.
        /// </summary>
        private static readonly int maxRequests = 5;
        private static EventManager instance;
        /// <summary>
        /// Serializes Send and RoutineStep, which both change and save the event list.
        /// </summary>
        private static object thisLock = new object();
        string deviceId = string.Empty;
        string deviceModel = string.Empty;
        string operatingSystem = string.Empty;

        /// <summary>
        /// Stored under the file name "tanal"; IsPersistent is false, so the file lives in the
        /// temporary cache path instead of persistent data.
        /// </summary>
        [DataPath("tanal")]
        class PersistentData : LocalDataBase<PersistentData>
        {
            [JsonIgnore] public override bool IsPersistent => false;
            public List<Event> Events = new List<Event>();
        }

        Stopwatch resourcesTimer = new Stopwatch();

        /// <summary>
        /// Restarted on every Send, so its elapsed time is the time since the last queued event.
        /// </summary>
        Stopwatch sendTimer = new Stopwatch();

        State state = State.NotInit;

        public void Init()
        {
            // Init runs once; after Shutdown the state never returns to NotInit, so the manager
            // cannot be restarted.
            if (state != State.NotInit)
            {
                return;
            }
            state = State.Init;
            resourcesTimer.Start();
            sendTimer.Start();
            
            deviceId = SystemInfo.deviceUniqueIdentifier;
            deviceModel = SystemInfo.deviceModel;
            operatingSystem = SystemInfo.operatingSystem;

            MainThreadDispatcher.StartCoroutine(Routine());
        }

        /// <summary>
        /// Saves the list before leaving Init; the coroutine sees the new state on its next check
        /// and stops.
        /// </summary>
        public void Shutdown()
        {
            if (state != State.Init)
            {
                return;
            }
            PersistentData.Instance.Save();
            state = State.Shutdown;
        }

        public void Send(Event evt)
        {
            // Events are accepted in NotInit as well as in Init, and dropped only after Shutdown.
            if (state == State.Shutdown)
            {
                return;
            }
            sendTimer.Reset();
            sendTimer.Start();
            lock (thisLock)
            {
                PersistentData.Instance.Events.Add(evt);
                // Each Send rewrites the full list to disk, so queued events survive until
                // removed.
                PersistentData.Instance.Save();
            }
        }

        public void Send(EventBuilder eventData)
        {
            Send(eventData.GetEvent());
        }

        /// <summary>
        /// int.MaxValue lifts the cap, so one step handles the whole list; it starts sends but does
        /// not wait for them to finish.
        /// </summary>
        public void Flush()
        {
            if (state != State.Init)
            {
                return;
            }
            RoutineStep(int.MaxValue);
        }

        /// <summary>
        /// Ends as soon as the state is no longer Init.
        /// </summary>
        IEnumerator Routine()
        {
            while (true)
            {
                if (state != State.Init)
                {
                    yield break;
                }
                RoutineStep(maxRequests);
                yield return new WaitForSecondsRealtime(updateRoutineCycle);
            }
        }

        /// <summary>
        /// The loop bound is recomputed each pass and i-- after RemoveAt revisits the index the
        /// next event shifted into, so removals don't use up the cap. Example with a cap of 5: ten
        /// events, the first three done, are all removed at index 0, and then five idle ones are
        /// sent. Events that are neither done nor idle stay in place and take up slots.
        /// </summary>
        void RoutineStep(int maxRequests)
        {
            lock (thisLock)
            {
                for (int i = 0; i < Mathf.Min(PersistentData.Instance.Events.Count, maxRequests); i++)
                {
                    Event evt = PersistentData.Instance.Events[i];
                    if (evt.IsDone)
                    {
                        PersistentData.Instance.Events.RemoveAt(i--);
                        PersistentData.Instance.Save();
                        continue;
                    }
                    if (evt.IsIdle)
                    {
                        evt.Send();
                    }
                }
            }
        }

        public static EventBuilder CreatePlayerEvent(string eventName)
        {
            // Every player event carries the same fixed "version" and "build_type" values, plus
            // device, OS, GPU, platform and language fields.
            return EventBuilder.Create(eventName, "CreatePlayerEvent")
                .SetDeviceId()
                .SetDeviceModel()
                .SetOs()
                .SetGpu()
                .SetPlatform()
                .SetValue("version", "unique_release")
                .SetValue("build_type", "Release")
                .SetLanguage();
        }

        public static void SendGameError(string errorName, string errorText, string errorContext = null)
        {
            var eventBuilder = CreatePlayerEvent("GameError")
                .SetValue("error_name", errorName)
                .SetValue("error_text", errorText);
            // error_context is added only when it is non-empty, so null and "" both omit the
            // field.
            if (!string.IsNullOrEmpty(errorContext))
            {
                eventBuilder.SetValue("error_context", errorContext);
            }
            Instance.Send(eventBuilder);
        }

        public static void SendGameStart()
        {
            Instance.Send(CreatePlayerEvent("GameStart"));
        }

        public static void SendSteamInit(string accountName)
        {
            Instance.Send(CreatePlayerEvent("SteamInit")
                .SetValue("account_name", accountName));
        }

        public static void SendSceneChanged(string sceneName)
        {
            Instance.Send(CreatePlayerEvent("SceneChanged")
                .SetValue("scene_name", sceneName));
        }
        public static void SendLocationVisited(string sceneName, string playerType)
        {
            Instance.Send(CreatePlayerEvent("VisitLocation")
                .SetValue("scene_name", sceneName)
                .SetValue("player_type", playerType));
        }

        public static void SendGameRestarted(string sceneName)
        {
            Instance.Send(CreatePlayerEvent("GameRestarted")
                .SetValue("scene_name", sceneName));
        }

        public static void SendLocationSelected(string locationName)
        {
            Instance.Send(CreatePlayerEvent("LocationSelected").SetValue("location_name", locationName));
        }

        public static void SendTalkToCharacter(string characterName)
        {
            Instance.Send(CreatePlayerEvent("TalkToCharacter").SetValue("character_name", characterName));
        }
        
        public static void UIButtonPressed(string windowName, string buttonName)
        {
            Instance.Send(CreatePlayerEvent("UIButtonPressed")
                .SetValue("window_name", windowName)
                .SetValue("button_name", buttonName));
        }

        public static void SendPlayerDied(string characterName)
        {
            Instance.Send(CreatePlayerEvent("PlayerDied").SetValue("character_name", characterName));
        }

        public static void SendEnemyDied(string characterName)
        {
            Instance.Send(CreatePlayerEvent("EnemyDied").SetValue("character_name", characterName));
        }

        /// <summary>
        /// Sends the same fields as SendPlayerKill; only the event name differs.
        /// </summary>
        public static void SendPlayerHit(string enemyName, string weaponName, string playerType, DamageData damageData)
        {
            Instance.Send(CreatePlayerEvent("PlayerHit")
                .SetValue("enemy_name", enemyName)
                .SetValue("weapon_name", weaponName)
                .SetValue("damage", damageData.Value)
                .SetValue("damage_raw", damageData.RawValue)
                .SetValue("crit_chance", damageData.CritChance)
                .SetValue("crit_multiplier", damageData.CritMultiplier)
                .SetValue("player_type", playerType));
        }

        public static void SendPlayerKill(string enemyName, string weaponName, string playerType, DamageData damageData)
        {
            Instance.Send(CreatePlayerEvent("PlayerKill")
                .SetValue("enemy_name", enemyName)
                .SetValue("weapon_name", weaponName)
                .SetValue("damage", damageData.Value)
                .SetValue("damage_raw", damageData.RawValue)
                .SetValue("crit_chance", damageData.CritChance)
                .SetValue("crit_multiplier", damageData.CritMultiplier)
                .SetValue("player_type", playerType));
        }

        /// <summary>
        /// Sends a "PlayerKill" event with the enemy name fixed to "FinalBoss", so downstream it
        /// looks the same as SendPlayerKill called with that name.
        /// </summary>
        public static void SendPlayerKillFinalBossSecondTime(string weaponName, string playerType, DamageData damageData)
        {
            Instance.Send(CreatePlayerEvent("PlayerKill")
                .SetValue("enemy_name", "FinalBoss")
                .SetValue("weapon_name", weaponName)
                .SetValue("damage", damageData.Value)
                .SetValue("damage_raw", damageData.RawValue)
                .SetValue("crit_chance", damageData.CritChance)
                .SetValue("crit_multiplier", damageData.CritMultiplier)
                .SetValue("player_type", playerType));
        }
        
        public static void SendUltimateUsed(string ultimateName)
        {
            Instance.Send(CreatePlayerEvent("UltimateUsed").SetValue("ultimate_name", ultimateName));
        }

        public static void SendEnding(string playerType, string ending)
        {
            Instance.Send(CreatePlayerEvent("Ending")
                .SetValue("ending", ending)
                .SetValue("player_type", playerType));
        }
        
        public static void SendSaveCatchError(string message, string stack)
        {
            Instance.Send(CreatePlayerEvent("SaveCatch")
                .SetValue("message", message)
                .SetValue("stack", stack));
        }
        
        public static void SendPlayerSlotUnlocked(string playerType, string slotId)
        {
            Instance.Send(CreatePlayerEvent("PlayerSlot")
                .SetValue("slot_id", slotId)
                .SetValue("player_type", playerType));
        }
        
        public static void SendPlayerClassUnlocked(string playerType, string unlockedPlayer)
        {
            Instance.Send(CreatePlayerEvent("PlayerClass")
                .SetValue("unlocked_player", unlockedPlayer)
                .SetValue("player_type", playerType));
        }
        
        public static void SendAchievementCompleted(string playerType, string achievemntOutput)
        {
            Instance.Send(CreatePlayerEvent("AchievementCompleted")
                .SetValue("achievement_output", achievemntOutput)
                .SetValue("player_type", playerType));
        }

        public static void SendFinalTeleportUsed(string playerType)
        {
            Instance.Send(CreatePlayerEvent("FinalTeleportUsed").SetValue("player_type", playerType));
        }
        
        public static void SendTrainingStarted()
        {
            Instance.Send(CreatePlayerEvent("TrainingStarted"));
        }
        
        public static void SendTrainingFinished()
        {
            Instance.Send(CreatePlayerEvent("TrainingFinished"));
        }
        
        public static void SendWindowOpened(string windowName)
        {
            Instance.Send(CreatePlayerEvent("WindowOpened").SetValue("window_name", windowName));
        }
        
        public static void SendWindowClosed(string windowName)
        {
            Instance.Send(CreatePlayerEvent("WindowClosed").SetValue("window_name", windowName));
        }
        
        /// <summary>
        /// Width and height are merged into one string, e.g. 1920 and 1080 become "1920x1080".
        /// </summary>
        public static void SendSettingsSnapshot(SettingsData settingsData, string language)
        {
            Instance.Send(CreatePlayerEvent("SettingsSnapshot")
                .SetValue("full_screen", settingsData.IsFullScreen)
                .SetValue("music_volume", settingsData.MusicVolume)
                .SetValue("sound_volume", settingsData.SoundVolume)
                .SetValue("resolution", $"{settingsData.ResolutionWidth}x{settingsData.ResolutionHeight}")
                .SetValue("vsync", settingsData.VSync)
                .SetValue("gamepad", settingsData.SelectedGamepad)
                .SetValue("settings_language", language));
        }
        
        /// <summary>
        /// NotInit allows Init; Init allows sending and Shutdown; Shutdown rejects Send, Flush and
        /// Init.
        /// </summary>
        enum State
        {
            NotInit,
            Init,
            Shutdown
        }
    }
}
