/*
 * Unlocks and completes a single achievement output based on talent levels, checked each time the
 * talent window closes. Apply subscribes to the close event unless the output is already complete,
 * and each check reads the unlocked talents at that moment. GetValueFor always returns zero, and
 * no progress count is stored in this class's data.
 */
using System;
using System.Linq;
using Achievements;
using Managers;
using Talents;
using UniRx;
using UnityEngine;

[System.Serializable]
public class UpgradeTalentAcuevement : Achievement<UpgradeTalentAcuevement.Settings,
    UpgradeTalentAcuevement.ResetableData, UpgradeTalentAcuevement.PermanentData>
{
    /// <summary>
    /// Supplied through the constructor and read only in Apply, for its close event and its talent
    /// data.
    /// </summary>
    private TalentManager talentManager;
    public UpgradeTalentAcuevement(
        UpgradeTalentAcuevement.Settings improvementSettings,
        UpgradeTalentAcuevement.ResetableData resetableData,
        UpgradeTalentAcuevement.PermanentData improvementPermanentData, TalentManager talentManager)
        : base(improvementSettings, resetableData,
            improvementPermanentData)
    {
        this.talentManager = talentManager;
    }

    public override AchievementOutput[] AchievementOutputs => new []
    {
        ImprovementSettings.AchievementSetting.Output
    };

    public override int GetValueFor(AchievementOutput output)
    {
        return 0;
    }

    public override void Apply(PlayerStateBehaviour player)
    {
        base.Apply(player);
        
        // An already completed output skips the subscription entirely.
        if (AchievementOutputs.All(x => IsCompleted(x.Id)))
            return;
        
        talentManager.OnWindowClose
            .Select(_ => talentManager.TalentData.UnlockedTalents)
            .Subscribe(talents =>
            {
                Debug.Log(talents.Any(x=>x.Level >= ImprovementSettings.AchievementSetting.UnlockCount));
                // Any single talent at or above UnlockCount unlocks the output. With UnlockCount
                // 3, one talent at level 3 is enough, and the check repeats on every close.
                if (talents.Any(x => x.Level >= ImprovementSettings.AchievementSetting.UnlockCount))
                {
                    Unlock(ImprovementSettings.AchievementSetting.Output);
                }
                // Completion needs some talent to reach its own MaxLevel, independent of
                // UnlockCount.
                if (talents.Any(x => x.Level >= x.MaxLevel))
                {
                    Complete(ImprovementSettings.AchievementSetting.Output);
                }
            }).AddTo(disposable);
    }

    [System.Serializable]
    public class Settings : AchievementSettings
    {
        public Setting AchievementSetting = new();

        [System.Serializable]
        public class Setting
        {
            public int UnlockCount;
            public AchievementOutput Output;
        }
    }

    [System.Serializable]
    public class ResetableData : AchievementResetableData
    {
    }

    [System.Serializable]
    public class PermanentData : AchievementPermanentData
    {
    }

    [System.Serializable]
    public class InnerData
    {
    }
}
