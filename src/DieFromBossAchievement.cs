/*
 * Counts, across sessions, how often the player dies while the current generation type is one of
 * the configured location names, and keeps the total in the permanent data. Apply runs the base
 * setup and then hooks the player's death stream, but skips the hook when every output is already
 * completed. The single output is unlocked from the UnlockCount-th counted death onward. It is
 * completed once the total reaches the output's CurrentMaxValue.
 */
using Managers;
using System;
using System.Linq;
using UniRx;
using Zenject;
using Object = System.Object;

public class DieFromBossAchievement : Achievements.Achievement<DieFromBossAchievement.Settings, DieFromBossAchievement.ResetableData, DieFromBossAchievement.PermanentData>
{
    private LocationManager locationManager;

    public DieFromBossAchievement(Settings improvementSettings, ResetableData resetableData, PermanentData improvementPermanentData, LocationManager locationManager) : base(improvementSettings, resetableData, improvementPermanentData)
    {
        this.locationManager = locationManager;
    }

    [Serializable]
    public class Settings : Achievements.AchievementSettings
    {
        public Setting AchievementSetting = new Setting();

        [Serializable]
        public class Setting
        {
            public int UnlockCount;
            string[] locations => SceneKeyStorage.Scenes;
            public string[] LocationNames;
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
        public int Count;
    }

    public override Achievements.AchievementOutput[] AchievementOutputs => new[] { ImprovementSettings.AchievementSetting.Output };
    /// <summary>
    /// The one output's value is the stored death total, whichever output is asked for.
    /// </summary>
    public override int GetValueFor(Achievements.AchievementOutput output) => ImprovementPermanentData.Count;

    public override void Apply(PlayerStateBehaviour player)
    {
        base.Apply(player);
        if (AchievementOutputs.All(x => IsCompleted(x.Id))) return;

        // Count is pre-incremented only for deaths that pass the location filter. With UnlockCount
        // 1 and CurrentMaxValue 3, the first and second deaths unlock the output, and the third
        // death also completes it.
        player.OnDied
            .Where(_ => ImprovementSettings.AchievementSetting.LocationNames.Contains(locationManager.CurrentGenerationType))
            .Select(_ => ++ImprovementPermanentData.Count)
            .Where(x => x >= ImprovementSettings.AchievementSetting.UnlockCount)
            .Do(_ =>
            {
                Unlock(ImprovementSettings.AchievementSetting.Output);
            })
            .Where(count => count >= ImprovementSettings.AchievementSetting.Output.CurrentMaxValue)
            .Subscribe(_ =>
            {
                Complete(ImprovementSettings.AchievementSetting.Output);
            })
            .AddTo(disposable);
    }

    [Serializable]
    public class InnerData
    {
    }

}
