/*
 * Implements the base for achievements with several goals ("outputs"), each identified by a string
 * id. It extends Improvement with a permanent data object that records unlocked and completed
 * output ids and their timestamps. Complete grants an output's rewards through the injected
 * managers, reports the completion to TelraRix.EventManager, publishes it on OnComplete, and then
 * records it. Unlock publishes first and then records. Subclasses supply AchievementOutputs and
 * GetValueFor.
 */
using System;
using System.Linq;
using Architecture;
using Custom;
using Cysharp.Threading.Tasks;
using Managers;
using Player;
using TelraRix;
using UniRx;
using UnityEngine;
using Zenject;
using Zenject.Asteroids;

namespace Achievements
{
    public abstract class Achievement<TSettings, TRData, TPData> : Improvement<TSettings, TRData>, IAchievement where TSettings : AchievementSettings where TRData : AchievementResetableData where TPData : AchievementPermanentData
    {
        /// <summary>
        /// Zenject calls this after the constructor, so these fields are still null while the
        /// constructor runs. ApplyReward needs unlockManager and gameManager to be set by then.
        /// </summary>
        [Inject]
        private void Init(StatisticManager statisticManager, UnlockManager unlockManager,
            GlobalEventManager eventManager, GameManager gameManager)
        {
            this.statisticManager = statisticManager;
            this.unlockManager = unlockManager;
            this.eventManager = eventManager;
            this.gameManager = gameManager;
        }

        protected StatisticManager statisticManager;
        protected UnlockManager unlockManager;
        protected GlobalEventManager eventManager;
        protected GameManager gameManager;
        
        /// <summary>
        /// Hides the base member so callers get the achievement type. The cast is checked only at
        /// run time and throws if the base data is not an AchievementResetableData.
        /// </summary>
        public new AchievementResetableData SavableData => (AchievementResetableData) ImprovementSavableData;
        /// <summary>
        /// This cast always succeeds because TPData is constrained to AchievementPermanentData.
        /// </summary>
        public new AchievementPermanentData SavablePermanentData => (AchievementPermanentData) ImprovementPermanentData;
        public abstract AchievementOutput[] AchievementOutputs { get; }
        
        /// <summary>
        /// The subjects are protected so subclasses can push events. Outside code only gets the
        /// AsObservable wrappers below, which cannot be used to call OnNext.
        /// </summary>
        protected Subject<AchievementOutput> OnComplete = new();
        protected Subject<AchievementOutput> OnUnlock = new();
        protected Subject<AchievementOutput> OnUpdate = new();
        public IObservable<AchievementOutput> OnCompleted { get; }
        public IObservable<AchievementOutput> OnUnlocked { get; }
        public IObservable<AchievementOutput> OnUpdated { get; }
        public TPData ImprovementPermanentData { get; }
        
        public Achievement(TSettings improvementSettings, TRData resetableData, TPData improvementPermanentData) : base(
            improvementSettings, resetableData)
        {
            ImprovementPermanentData = improvementPermanentData;

            OnCompleted = OnComplete.AsObservable();
            OnUpdated = OnUpdate.AsObservable();
            OnUnlocked = OnUnlock.AsObservable();
        }
        
        /// <summary>
        /// First throws InvalidOperationException when no output has this id.
        /// </summary>
        public AchievementOutput GetOutput(string id) => AchievementOutputs.First(x =>  x.Id == id);
        public bool IsCompleted(string id) => ImprovementPermanentData.CompletedIds.Contains(id);
        public bool IsUnlocked(string id) => ImprovementPermanentData.UnlockedIds.Contains(id);

        public abstract int GetValueFor(AchievementOutput output);

        /// <summary>
        /// The id is recorded only after rewards, analytics and OnComplete have run, so OnCompleted
        /// subscribers still see IsCompleted return false for this output.
        /// </summary>
        public void Complete(AchievementOutput output)
        {
            if (IsCompleted(output.Id))
                return;
            ApplyReward(output);
            TelraRix.EventManager.SendAchievementCompleted(GetType().ToString(), output.Id);
            OnComplete.OnNext(output);
            ImprovementPermanentData.CompletedIds.Add(output.Id);
            // TimeStamps is shared with Unlock, so completing an output overwrites its unlock time
            // with the current Unix time in milliseconds.
            ImprovementPermanentData.TimeStamps[output.Id] = DateTimeOffset.Now.ToUnixTimeMilliseconds();
        }

        public void Unlock(AchievementOutput output)
        {
            // Only Unlock tolerates a null output. Complete reads output.Id directly.
            if (output == null)
                return;
            
            if (IsUnlocked(output.Id))
                return;

            OnUnlock.OnNext(output);
            ImprovementPermanentData.UnlockedIds.Add(output.Id);
            ImprovementPermanentData.TimeStamps[output.Id] = DateTimeOffset.Now.ToUnixTimeMilliseconds();
        }

        /// <summary>
        /// Has no completed check of its own, so calling it directly grants the rewards again.
        /// Every entry in Rewards is applied in order.
        /// </summary>
        public void ApplyReward(AchievementOutput output)
        {
            foreach (var reward in output.Rewards)
            {
                switch (reward.RewardType)
                {
                    case IAchievement.RewardType.Perk:
                        unlockManager.UnlockedData.UnlockedPerks.Add(reward.PerkReward.Type.ToString());
                        break;
                    case IAchievement.RewardType.Rune:
                        var runeType = reward.EffectReward.Type.ToString();
                        unlockManager.UnlockedData.UnlockedRunes.Add(runeType);
                        break;
                    case IAchievement.RewardType.PlayerClass:
                        var playerType = reward.PlayerClassReward.Type.ToString();
                        unlockManager.UnlockedData.UnlockedPlayers.Add(playerType);
                        TelraRix.EventManager.SendPlayerClassUnlocked(GetType().ToString(), playerType);
                        break;
                    case IAchievement.RewardType.Artifact:
                        unlockManager.UnlockedData.UnlockedArtifactsKeys.Add(reward.ArtifactReward.Id);
                        break;
                    case IAchievement.RewardType.Reputation:
                        // Adds to the Exp reactive property and also announces the amount, so
                        // listeners get both the new total and the increment.
                        gameManager.Exp.Value += reward.ReputationCount;
                        eventManager.OnExpAdded.OnNext(reward.ReputationCount);
                        break;
                    case IAchievement.RewardType.Slot:
                        // Each Slot reward adds exactly one slot. The analytics event fires only
                        // when the resulting count is 1 to 4; for example, going from 4 to 5 slots
                        // sends nothing.
                        gameManager.CurrentPlayerSlots.Value += 1;
                        
                        if (gameManager.CurrentPlayerSlots.Value == 1)
                            TelraRix.EventManager.SendPlayerSlotUnlocked(GetType().ToString(), "1");
                        
                        if (gameManager.CurrentPlayerSlots.Value == 2)
                            TelraRix.EventManager.SendPlayerSlotUnlocked(GetType().ToString(), "2");
                        
                        if (gameManager.CurrentPlayerSlots.Value == 3)
                            TelraRix.EventManager.SendPlayerSlotUnlocked(GetType().ToString(), "3");

                        if (gameManager.CurrentPlayerSlots.Value == 4)
                            TelraRix.EventManager.SendPlayerSlotUnlocked(GetType().ToString(), "4");
                        
                        break;
                }
            }
        }

        /// <summary>
        /// Clears this achievement's subscriptions before base cancellation. AchievementManager
        /// calls Cancel and then Apply whenever the player changes.
        /// </summary>
        public override void Cancel()
        {
            disposable?.Clear();
            base.Cancel();
        }
    }
}
