/*
 * Counts player deaths per output in PermanentData.Count, keyed by the output's Id, optionally
 * counting only deaths caused by one enemy type. Each setting not completed when Apply runs
 * subscribes to OnDied. Each counted death increments the counter and then checks it against
 * UnlockCount and CurrentMaxValue.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TypeReferences;
using UniRx;
using UnityEngine;

public class DieAchievement : Achievements.Achievement<DieAchievement.Settings, DieAchievement.ResetableData, DieAchievement.PermanentData>
{
    public DieAchievement(Settings improvementSettings, ResetableData resetableData, PermanentData improvementPermanentData) : base(improvementSettings, resetableData, improvementPermanentData)
    {
    }
    
    public override Achievements.AchievementOutput[] AchievementOutputs
    {
        get
        {
            return ImprovementSettings.Settingses.Select(x => x.Output).ToArray();
        }
    }

    public override int GetValueFor(Achievements.AchievementOutput output)
    {
        // Outputs with no recorded death report 0 instead of failing the lookup.
        return ImprovementPermanentData.Count.TryGetValue(output.Id, out var count) ? count : 0;
    }

    [Serializable]
    public class Settings : Achievements.AchievementSettings
    {
        public List<Setting> Settingses = new List<Setting>();
    
        [Serializable]
        public class Setting
        {
            public int UnlockCount;
            public bool FromConcreteEnemy;

            [Inherits(typeof(EnemyStateBehaviour))]
            public TypeReference EnemyType;
            public Achievements.AchievementOutput Output;
        }
    }

    [Serializable]
    public class ResetableData : Achievements.AchievementResetableData
    {
 
    }

    [Serializable]
    public class PermanentData : Achievements.AchievementPermanentData
    {
        /// <summary>
        /// Keyed by output Id; settings that share an Id share one counter, and each such setting
        /// increments it once per death.
        /// </summary>
        public Dictionary<string, int> Count = new Dictionary<string, int>();
    }

    public override void Apply(PlayerStateBehaviour player)
    {
        base.Apply(player);
        
        if (AchievementOutputs.All(x=>IsCompleted(x.Id)))
        {
            return;
        }
        
        foreach (var setting in ImprovementSettings.Settingses.Where(x=>IsCompleted(x.Output.Id) == false))
        {
            player.OnDied
                .Where(x => setting.FromConcreteEnemy && x.Owner.GetType() == setting.EnemyType.Type || setting.FromConcreteEnemy == false)
                .Subscribe(_ =>
                {
                    // Creates the entry at 0 on the first counted death so the increment below can
                    // run. For example, with UnlockCount 1 and CurrentMaxValue 3, the first death
                    // unlocks and the third completes.
                    if (ImprovementPermanentData.Count.ContainsKey(setting.Output.Id) == false)
                    {
                        ImprovementPermanentData.Count.Add(setting.Output.Id, 0);
                    }

                    ImprovementPermanentData.Count[setting.Output.Id]++;

                    if (ImprovementPermanentData.Count[setting.Output.Id] >= setting.UnlockCount)
                    {
                        Unlock(setting.Output);
                    }
                    if (ImprovementPermanentData.Count[setting.Output.Id] >= setting.Output.CurrentMaxValue)
                    {
                        Complete(setting.Output);
                    }
                }).AddTo(disposable);
        }
    }
    [Serializable]
    public class InnerData
    {
        
    }
}
