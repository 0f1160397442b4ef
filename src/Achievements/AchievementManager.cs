/*
 * Builds one achievement per settings key through the factory, merges every achievement's
 * completed, unlocked and updated streams into the public subjects, and rebinds all achievements
 * to the current player whenever it changes and is initialized. Completion or unlock raises the
 * flag and starts a save. Load tears everything down with Reset, rebuilds from saved data with
 * storage defaults as fallback, re-subscribes, and then pushes completed outputs to Steam when
 * Steam is initialized.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Cysharp.Threading.Tasks;
using Managers;
using Player;
using Steamworks;
using UniRx;
using UnityEngine;
using Zenject.Asteroids;

namespace Achievements
{
    public class AchievementManager : IDisposable
    {
        public readonly List<IAchievement> Achievements = new();
        
        public Subject<AchievementOutput> OnAchievementCompleted = new();
        public Subject<AchievementOutput> OnAchievementUnlocked = new();
        public Subject<AchievementOutput> OnAchievementUpdated = new();
        
        private AchievementStorage storage;
        private AchievementFactory factory;
        private PlayersManager playersManager;
        private Architecture.GameManager gameManager;
        
        public ReactiveProperty<bool> IsAchievementUnlockedOrComplete = new ReactiveProperty<bool>();

        public AchievementManager(AchievementStorage storage, AchievementFactory factory, PlayersManager playersManager,
            Architecture.GameManager gameManager)
        {
            this.storage = storage;
            this.factory = factory;
            this.playersManager = playersManager;
            this.gameManager = gameManager;
            Init();
        }

        /// <summary>
        /// Field initializers run before the constructor body, so this already exists when the
        /// constructor calls Init. Reset only clears it, so it can be reused for the subscriptions
        /// Load makes afterwards.
        /// </summary>
        private readonly CompositeDisposable disposable = new CompositeDisposable();

        private void Init()
        {
            // The keys are copied first, and the factory may return null for a key. Such keys get
            // no achievement.
            foreach (var settingsKey in storage.Settings.Keys.ToList())
            {
                var resetableData = storage.GetResetableData(settingsKey);
                var permanentData = storage.GetPermanentData(settingsKey);

                var achievement = factory.Create(resetableData, permanentData);
                if (achievement != null)
                    Achievements.Add(achievement);
            }

            ObserveAchievements();
            ObservePlayerChanging();
        }

        private void ObserveAchievements()
        {
            // Merge covers only the achievements in the list at this moment, which is why Load
            // calls this again after rebuilding. Do raises the flag and starts a save without
            // awaiting it, before the event reaches subscribers.
            Achievements.Select(x => x.OnCompleted).Merge().Do(_ =>
            {
                IsAchievementUnlockedOrComplete.Value = true;
                gameManager.SaveAsync(false);
            }).Subscribe(OnAchievementCompleted).AddTo(disposable);
                
            Achievements.Select(x => x.OnUnlocked).Merge().Do(_ =>
            {
                IsAchievementUnlockedOrComplete.Value = true;
                gameManager.SaveAsync(false);
            }).Subscribe(OnAchievementUnlocked).AddTo(disposable);
            
            Achievements.Select(x => x.OnUpdated).Merge().Subscribe(OnAchievementUpdated).AddTo(disposable);
        }

        private void ObservePlayerChanging()
        {
            // A player that is not yet initialized is forwarded once its IsInited turns true;
            // SelectManyLatest drops the wait on a player that was replaced meanwhile. An already
            // initialized player is forwarded at once. Both paths emit playersManager.Player, not
            // the emitted value.
            playersManager.OnPlayerChanged
                .Where(player => !player.IsInited.Value)
                .SelectManyLatest(player => player.IsInited)
                .Where(x => x)
                .Select(_ => playersManager.Player)
                .Merge(
                    playersManager.OnPlayerChanged.Where(player => player.IsInited.Value)
                        .Select(_ => playersManager.Player)
                )
                .Subscribe(player =>
                {
                    // Every achievement is cancelled before any is applied, so none stays attached
                    // to the previous player.
                    Achievements.ForEach(x => x.Cancel());
                    Achievements.ForEach(x => x.Apply(player));
                }).AddTo(disposable);
        }

        /// <summary>
        /// Cancels and disposes each achievement, empties the list, lowers the flag and drops all
        /// subscriptions. The public subjects are kept, so outside subscribers stay attached across
        /// Load.
        /// </summary>
        private void Reset()
        {
            Achievements.ForEach(x =>
            {
                x.Cancel();
                x.Dispose();
            });
            Achievements.Clear();
            IsAchievementUnlockedOrComplete.Value = false;
            disposable?.Clear();
        }
        
        public IAchievement Get(string id)
        {
            // First throws if no achievement has an output with this id.
            return Achievements.First(a => a.AchievementOutputs.Any(o => o.Id == id));
        }

        public AchievementResetableData[] SaveResetable()
        {
            // The array follows list order, like SavePermanent.
            return Achievements.Select(x => x.SavableData).ToArray();
        }

        public AchievementPermanentData[] SavePermanent()
        {
            return Achievements.Select(x => x.SavablePermanentData).ToArray();
        }

        public void Load(AchievementResetableData[] resetableData, AchievementPermanentData[] permanentData, bool isAchievementsUpdated)
        {
            Reset();

            // Without permanent data, achievements are built fresh from settings, the flag stays
            // false from Reset, and the Steam step is skipped.
            if (permanentData == null)
            {
                Init();
                return;
            }

            // Types are the union of saved permanent, saved resetable and settings keys, in
            // first-seen order. For example, permanent A,B, resetable B,C and settings A,D give
            // A,B,C,D, so new settings still get achievements.
            IEnumerable<string> types = permanentData.Select(x => x.Type);

            if (resetableData != null)
            {
                types = types.Concat(resetableData.Select(x => x.Type)).Distinct().ToArray();
            }

            types = types.Concat(storage.Settings.Keys).Distinct().ToArray();

            foreach (var type in types)
            {
                // Each side uses its saved entry for the type if one exists, otherwise the storage
                // default.
                var runtimeData = resetableData?.FirstOrDefault(x => x.Type.Equals(type)) ?? storage.GetResetableData(type);
                var permanentDataSaved = permanentData.FirstOrDefault(x => x.Type.Equals(type)) ?? storage.GetPermanentData(type);
                var achievement = factory.Create(runtimeData, permanentDataSaved);
                if (achievement != null)
                    Achievements.Add(achievement);
            }

            ObserveAchievements();
            ObservePlayerChanging();
            
            IsAchievementUnlockedOrComplete.Value = isAchievementsUpdated;
            
            try
            {
                // Only outputs that are completed here but not yet achieved on Steam are set, and
                // stats are stored after each one. The inner catch lets the remaining outputs
                // proceed after one fails.
                if (!SteamManager.Initialized)
                    return;

                foreach (var achievement in Achievements)
                {
                    foreach (var output in achievement.AchievementOutputs)
                    {
                        if (achievement.IsCompleted(output.Id))
                        {
                            try
                            {
                                SteamUserStats.GetAchievement(output.Id, out var achieved);
                                if (!achieved)
                                {
                                    SteamUserStats.SetAchievement(output.Id);
                                    SteamUserStats.StoreStats();
                                }
                            }
                            catch (Exception e)
                            {
                                Debug.LogWarning("Steam Exception: " + e);
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Debug.LogWarning("Steam Exception: " + e);
            }
        }

        public void Dispose()
        {
            disposable?.Dispose();
        }
    }
}
