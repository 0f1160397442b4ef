/*
 * Counts hits on destructible objects across sessions in PermanentData.BarrelCount and compares
 * the running total with each setting's thresholds. A single shared hit stream increments the
 * counter. Every setting whose output is not completed when Apply runs adds its own Unlock and
 * Complete checks to that stream.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Actors.Other;
using TypeReferences;
using UniRx;
using UnityEngine;

public class BarrelHitAchievement : Achievements.Achievement<BarrelHitAchievement.Settings, BarrelHitAchievement.ResetableData, BarrelHitAchievement.PermanentData>
{
    public BarrelHitAchievement(Settings improvementSettings, ResetableData resetableData, PermanentData improvementPermanentData) : base(improvementSettings, resetableData, improvementPermanentData)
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
        // All outputs share one total, so every output reports the same BarrelCount.
        return ImprovementPermanentData.BarrelCount;
    }

    [Serializable]
    public class Settings : Achievements.AchievementSettings
    {
        public List<Setting> Settingses = new List<Setting>();

        [Serializable]
        public class Setting
        {
            public int UnlockCount;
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
        public int BarrelCount;
    }

    public override void Apply(PlayerStateBehaviour player)
    {
        base.Apply(player);
        // The increment happens inside Select, and Share gives it a single upstream subscription,
        // so each hit adds one regardless of how many settings subscribe. Without Share, each
        // setting would increment separately. If no setting subscribes, nothing is counted.
        var hits = player.OnPreHit.Where(x=>x.Target is DestructableObject)
                .Select(_ =>
                {
                    var result = ++ImprovementPermanentData.BarrelCount;

                    return result;
                }).Share();
        foreach (var setting in ImprovementSettings.Settingses.Where(x=>IsCompleted(x.Output.Id) == false))
        {
            // With UnlockCount 10 and CurrentMaxValue 50, the 10th barrel hit calls Unlock and the
            // 50th calls Complete. Every later hit repeats both calls.
            hits.Where(x=>x >= setting.UnlockCount).Do(_ =>
                {
                    Unlock(setting.Output);;
                }).Where(x=>x >= setting.Output.CurrentMaxValue).Subscribe(x =>
                {
                    Complete(setting.Output);
                }).AddTo(disposable);
        }
    }
    [Serializable]
    public class InnerData
    {
    }
}
