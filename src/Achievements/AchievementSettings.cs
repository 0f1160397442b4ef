/*
 * Defines the serializable achievement data. Settings and resetable data are empty subclasses that
 * give achievements their own types, and the permanent data holds per-output ids and timestamps.
 * AchievementOutput describes one goal with its id, icon, maximum value and rewards. It also
 * builds localized description and reward text for display, using the player's managers to find
 * reward names.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Custom;
using Managers;
using Player;
using UnityEngine;
using UnityEngine.Serialization;

namespace Achievements
{
    [Serializable]
    public class AchievementSettings : ImprovementSettings { }
    
    [Serializable]
    public class AchievementResetableData : ImprovementData
    {
    }
    
    [Serializable]
    public class AchievementPermanentData : ImprovementData
    {
        /// <summary>
        /// These are lists, so Contains is a linear scan. Achievement's guards keep each id from
        /// being added twice.
        /// </summary>
        public List<string> UnlockedIds = new();
        public List<string> CompletedIds = new();
        /// <summary>
        /// Keyed by output id, with Unix milliseconds as the value. Unlock and Complete both write
        /// here.
        /// </summary>
        public Dictionary<string, long> TimeStamps = new();
    }

    [Serializable]
    public class AchievementOutput
    {
        /// <summary>
        /// [field: SerializeField] targets the compiler backing field, so Unity serializes these
        /// auto-properties despite their private setters.
        /// </summary>
        [field: SerializeField] public string Id { get; private set; }
        
        [field: SerializeField] public Sprite Icon { get; private set; }
        
        [field: SerializeField] public bool IsForRun { get; private set; }
        
        /// <summary>
        /// Currently identical to MaxValue. It is the value substituted into the description text.
        /// </summary>
        public int CurrentMaxValue => MaxValue;
        
        [field: SerializeField] public int MaxValue { get; private set; }
        
        [field: Header("Будут ли показываться значения в ачивке")]
        [field: SerializeField] public bool UseValues { get; private set; }
        
        [Header("Награды")] [SerializeField] 
        public IAchievement.Reward[] Rewards;
        
        public string GetDescription()
        {
            var text = Architecture.LocalizationManager.GetText("Achievements/" + Id);
            // Only text containing '{' is formatted, with CurrentMaxValue as {0}. For example,
            // "Kill {0}" with MaxValue 50 gives "Kill 50". A placeholder other than {0} makes
            // string.Format throw FormatException.
            return !text.Contains('{') ? text : string.Format(text, CurrentMaxValue);
        }
        
        [SerializeField] private bool isTest = true;
        [field: SerializeField] public int TestMaxValue2 { get; private set; } = 3;
        
        /// <summary>
        /// The parameterless constructor keeps the type creatable by serializers. The other
        /// constructor sets every serialized property directly.
        /// </summary>
        public AchievementOutput() { }
        public AchievementOutput(string id, Sprite icon, bool isForRun, int maxValue, bool useValues, IAchievement.Reward[] rewards)
        {
            Id = id;
            Icon = icon;
            IsForRun = isForRun;
            MaxValue = maxValue;
            UseValues = useValues;
            Rewards = rewards;
        }

        /// <summary>
        /// Every branch returns inside the first iteration, so only the first reward is described.
        /// For example, [Reputation 10, Perk] gives "10". An empty array falls through to the
        /// fallback text. Artifact, rune and class names are quoted, perk names are not, and Slot
        /// gives an empty string.
        /// </summary>
        public string GetRewardInfo(PlayerStateBehaviour playerFacade)
        {
            foreach (var reward in Rewards)
            {
                if (reward.RewardType == IAchievement.RewardType.Artifact)
                {
                    return "\"" + reward.ArtifactReward.Name + "\"";
                }
                
                if (reward.RewardType == IAchievement.RewardType.Perk)
                {
                    return Architecture.LocalizationManager.GetText(playerFacade.PerkManager.PerkStorage.GetSettings(reward.PerkReward.Type).NameKey);
                }

                if (reward.RewardType == IAchievement.RewardType.Rune)
                {
                    return "\"" + Architecture.LocalizationManager.GetText(playerFacade.EffectManager.EffectsSettings.GetSettings(reward.EffectReward.Type).LocalizationKey) + "\"";
                }

                if (reward.RewardType == IAchievement.RewardType.PlayerClass)
                {
                    // Picks the first available player whose runtime type equals the reward's
                    // class type. First throws if none matches.
                    return "\"" + playerFacade.PlayersSettings.AvailablePlayers.First(x => x.GetType() == reward.PlayerClassReward.Type).GetComponent<PlayerInstaller>().PlayerStats.DescriptionData.Name + "\"";
                }

                if (reward.RewardType == IAchievement.RewardType.Reputation)
                {
                    return reward.ReputationCount.ToString();
                }

                if (reward.RewardType == IAchievement.RewardType.Slot)
                {
                    return "";
                }
                
                return "Reward is not Founded or Setted!";
            }
            
            return "Reward is not Founded or Setted!";
        }
        
        /// <summary>
        /// Also describes only the first reward. Reputation returns ExpName without localizing it,
        /// and Slot is the only localized case without a "" fallback.
        /// </summary>
        public string GetRewardTypeName(PlayerStateBehaviour playerFacade)
        {
           
            foreach (var reward in Rewards)
            {
                switch (reward.RewardType)
                {
                    case IAchievement.RewardType.Artifact:
                        return Architecture.LocalizationManager.GetText(playerFacade.GameManager.ItemLocalizationKey) ?? "";
                    case IAchievement.RewardType.Perk:
                        return Architecture.LocalizationManager.GetText(playerFacade.GameManager.PerkLocalizationKey) ?? "";
                    case IAchievement.RewardType.Rune:
                        return Architecture.LocalizationManager.GetText(playerFacade.GameManager.RuneLocalizationKey) ?? "";
                    case IAchievement.RewardType.PlayerClass:
                        return Architecture.LocalizationManager.GetText(playerFacade.GameManager.ClassLocalizationKey) ?? "";
                    case IAchievement.RewardType.Reputation:
                        return playerFacade.GameManager.ExpName ?? "";
                    case IAchievement.RewardType.Slot:
                        return Architecture.LocalizationManager.GetText(playerFacade.GameManager.CampPlaceLocalizationKey); 
                    default:
                        return "NULL";
                }
            }

            return "NULL";
        }
    }
}
