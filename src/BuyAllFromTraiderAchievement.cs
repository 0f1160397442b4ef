/*
 * Reacts to the event manager's buy-all-from-trader events for a single configured output. Each
 * event carries how many items were bought and how many there were. Buying at least UnlockCount
 * items unlocks the output, and buying every item completes it. Nothing is stored between
 * sessions, and the progress value is always 0.
 */
using System;
using System.Linq;
using FMODUnity;
using TypeReferences;
using UniRx;
using UnityEngine;

public class BuyAllFromTraiderAcievement : Achievements.Achievement<BuyAllFromTraiderAcievement.Settings, BuyAllFromTraiderAcievement.ResetableData, BuyAllFromTraiderAcievement.PermanentData>
{
    public BuyAllFromTraiderAcievement(Settings improvementSettings, ResetableData resetableData, PermanentData improvementPermanentData) : base(improvementSettings, resetableData, improvementPermanentData)
    {
    }

    public override Achievements.AchievementOutput[] AchievementOutputs
    {
        get
        {
            // Wraps the one configured output in an array so the base class sees the same shape as
            // multi-setting achievements.
            return new[] { ImprovementSettings.AchievementSetting.Output };
        }
    }

    public override int GetValueFor(Achievements.AchievementOutput output)
    {
        return 0;
    }

    [Serializable]
    public class Settings : Achievements.AchievementSettings
    {
        public Setting AchievementSetting = new Setting();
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
        
        // With ItemsCount 5 and UnlockCount 3, an event reporting 3 bought only unlocks, while one
        // reporting 5 unlocks and completes. Completion is judged by the event's own counts, not
        // by CurrentMaxValue, and it can only follow a passed unlock check.
        eventManager
            .OnBuyAllFromTraider.Where(x=> x.ItemsWasBuy >= ImprovementSettings.AchievementSetting.UnlockCount)
            .Do(_ =>
            {
                Unlock(ImprovementSettings.AchievementSetting.Output);
            }).Where(x => x.ItemsCount == x.ItemsWasBuy).Subscribe(_ =>
            {
                Complete(ImprovementSettings.AchievementSetting.Output);
            }).AddTo(disposable);
    }
    [Serializable]
    public class InnerData
    {
    }
}
