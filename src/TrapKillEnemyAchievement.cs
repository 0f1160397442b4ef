/*
 * Counts enemy deaths credited to a configured trap type, then unlocks and completes a single
 * achievement output as that count reaches its thresholds. Apply subscribes to enemy deaths unless
 * the output is already complete. Each matching death increments TrapKillCount, the counter that
 * GetValueFor reports.
 */
using System.Linq;
using Achievements;
using UniRx;

[System.Serializable]
public class TrapKillEnemyAchievement : Achievement<TrapKillEnemyAchievement.Settings,
    TrapKillEnemyAchievement.ResetableData, TrapKillEnemyAchievement.PermanentData>
{
    public TrapKillEnemyAchievement(TrapKillEnemyAchievement.Settings improvementSettings,
        TrapKillEnemyAchievement.ResetableData resetableData,
        TrapKillEnemyAchievement.PermanentData improvementPermanentData) : base(improvementSettings, resetableData,
        improvementPermanentData)
    {
    }

    public override AchievementOutput[] AchievementOutputs => new[]
    {
        ImprovementSettings.AchievementSetting.Output
    };

    public override int GetValueFor(AchievementOutput output)
    {
        return ImprovementPermanentData.TrapKillCount;
    }

    public override void Apply(PlayerStateBehaviour player)
    {
        base.Apply(player);

        // Once the output is completed, no subscription is made, so later trap kills are not
        // counted.
        if (AchievementOutputs.All(x => IsCompleted(x.Id)))
            return;

        eventManager.OnEnemyDiedEvent
            .Where(x => x != null && x.Owner != null && x.Owner.GetType() == ImprovementSettings.AchievementSetting.TrapType)
            .Select(_ => ++ImprovementPermanentData.TrapKillCount)
            .Where(x => x >= ImprovementSettings.AchievementSetting.UnlockCount)
            .Do(_ => Unlock(ImprovementSettings.AchievementSetting.Output))
            .Where(x => x >= ImprovementSettings.AchievementSetting.Output.CurrentMaxValue).Subscribe(x =>
            {
                Complete(ImprovementSettings.AchievementSetting.Output);
            })
            .AddTo(disposable);
    }

    [System.Serializable]
    public class Settings : AchievementSettings
    {
        public Setting AchievementSetting = new();

        [System.Serializable]
        public class Setting
        {
            public int UnlockCount;

            [TypeReferences.Inherits(typeof(Trap))]
            public TypeReferences.TypeReference TrapType;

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
        public int TrapKillCount;
    }

    [System.Serializable]
    public class InnerData
    {
    }
}
