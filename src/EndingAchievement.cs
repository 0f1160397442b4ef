/*
 * Completes an ending achievement when the cutscene manager shows a cutscene whose ID matches a
 * configured ending. Unless every output is already completed, Apply adds one subscription per
 * configured setting, all tied to the shared disposable. Outputs carry no progress value, so
 * GetValueFor reports 0.
 */
using System;
using System.Linq;
using UniRx;
using Zenject;

public class EndingAchievement : Achievements.Achievement<EndingAchievement.Settings, EndingAchievement.ResetableData, EndingAchievement.PermanentData>
{
    private CutsceneManager cutsceneManager;

    public EndingAchievement(Settings improvementSettings, ResetableData resetableData, PermanentData improvementPermanentData, CutsceneManager cutsceneManager) : base(improvementSettings, resetableData, improvementPermanentData)
    {
        this.cutsceneManager = cutsceneManager;
    }

    [Serializable]
    public class Settings : Achievements.AchievementSettings
    {
        public Setting[] AchievementSettings;
        [Serializable]
        public class Setting
        {
            static string[] endingIDs => StoryKeyStorage.EndingIDs;
            public string EndingID;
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

    /// <summary>
    /// The outputs are listed in the same order as the settings array.
    /// </summary>
    public override Achievements.AchievementOutput[] AchievementOutputs => ImprovementSettings.AchievementSettings.Select(x => x.Output).ToArray();

    public override int GetValueFor(Achievements.AchievementOutput output) => 0;

    public override void Apply(PlayerStateBehaviour player)
    {
        base.Apply(player);
        if (AchievementOutputs.All(x => IsCompleted(x.Id))) return;

        foreach (var setting in ImprovementSettings.AchievementSettings)
        {
            // Each setting gets its own filter on the cutscene stream, so one cutscene ID fires
            // every setting that lists it. Unlock and Complete are called together because there
            // is no partial progress.
            cutsceneManager.onShowCutscene
                .Where(id => setting.EndingID.Equals(id))
                .Subscribe(_ =>
                {
                    Unlock(setting.Output);
                    Complete(setting.Output);
                })
                .AddTo(disposable);
        }
    }

    [Serializable]
    public class InnerData
    {
    }
}
