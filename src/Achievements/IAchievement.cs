using System;
using TypeReferences;
using UnityEngine;

namespace Achievements
{
    /// <summary>An achievement as the manager and the UI see it: its outputs (the steps a player completes), their
    /// progress, and the saved state.</summary>
    public interface IAchievement : IDisposable
    {
        AchievementOutput[] AchievementOutputs { get; }
        AchievementResetableData SavableData { get; }
        AchievementPermanentData SavablePermanentData { get; }
        IObservable<AchievementOutput> OnCompleted { get; }
        IObservable<AchievementOutput> OnUnlocked { get; }
        IObservable<AchievementOutput> OnUpdated { get; }

        bool IsCompleted(string id);
        bool IsUnlocked(string id);
        /// <summary>
        /// Current progress for the output. Implementations compare it against the output's unlock
        /// and completion thresholds.
        /// </summary>
        int GetValueFor(AchievementOutput output);
        /// <summary>
        /// The manager cancels every achievement before applying any, each time the player changes
        /// or finishes initializing.
        /// </summary>
        void Apply(PlayerStateBehaviour player);
        void Cancel();

        /// <summary>
        /// Only the Reward field matching this value is meant to be read.
        /// </summary>
        public enum RewardType
        {
            Perk,
            Rune,
            PlayerClass,
            Artifact,
            Reputation,
            Slot,
        }

        /// <summary>What completing an output gives; the field that RewardType names is the one that counts.</summary>
        [Serializable]
        public class Reward
        {
            public RewardType RewardType;
            public TypeReference PerkReward;
            public TypeReference EffectReward;
            public TypeReference PlayerClassReward;
            public Models.ArtifactSettings ArtifactReward;
            public int ReputationCount;
        }
    }
}
