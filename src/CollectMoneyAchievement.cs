/*
 * Watches the player's score and, for each configured setting not yet completed, calls Unlock and
 * Complete once the score reaches that setting's thresholds. Progress is read live from the
 * player's score rather than kept in the achievement's own data.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TypeReferences;
using UniRx;
using UnityEngine;

public class CollectMoneyAchievement : Achievements.Achievement<CollectMoneyAchievement.Settings, CollectMoneyAchievement.ResetableData, CollectMoneyAchievement.PermanentData>
{
    public CollectMoneyAchievement(Settings improvementSettings, ResetableData resetableData, PermanentData improvementPermanentData) : base(improvementSettings, resetableData, improvementPermanentData)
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
        // Reports the current score for every output, whichever output is asked for.
        return player.StatsManagerPlayer.Score.Value;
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
    }

    public override void Apply(PlayerStateBehaviour player)
    {
        base.Apply(player);

        if (AchievementOutputs.All(x=>IsCompleted(x.Id)))
        {
            return;
        }
        foreach (var setting in ImprovementSettings.Settingses.Where(x=>IsCompleted(x.Output.Id) ==false))
        {
            // Both checks use >=, so every score emission at or above UnlockCount calls Unlock
            // again, and every one at or above CurrentMaxValue calls Complete again. For example,
            // with thresholds 100 and 500, a score of 600 calls both.
            player
                .StatsManagerPlayer
                .Score.Where(x=>x >= setting.UnlockCount).Do(_ =>
                {
                    Unlock(setting.Output);
                }).Where(x=>x >= setting.Output.CurrentMaxValue).Subscribe(_ =>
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
