/*
 * Tracks quest completions through the quest manager's current quest and completes an output when
 * a completed quest ID is in a setting's QuestIDs list. Apply does nothing more once every output
 * is done. Otherwise it subscribes once per still-incomplete setting, and each subscription
 * follows only the latest non-null current quest. Completion is driven by events alone, so
 * GetValueFor always returns 0.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Communicate;
using Quests;
using Sirenix.OdinInspector;
using UniRx;
using Zenject;

public class FirstQuestAcievement : Achievements.Achievement<FirstQuestAcievement.Settings, FirstQuestAcievement.ResetableData, FirstQuestAcievement.PermanentData>
{
    private QuestManager questManager;

    public FirstQuestAcievement(Settings improvementSettings, ResetableData resetableData, PermanentData improvementPermanentData, QuestManager questManager) : base(improvementSettings, resetableData, improvementPermanentData)
    {
        this.questManager = questManager;
    }

    [Serializable]
    public class Settings : Achievements.AchievementSettings
    {
        public List<Setting> Settingses = new List<Setting>();

        [Serializable]
        public class Setting
        {
            string[] ids => QuestIDStorage.QuestIDs;
            public string[] QuestIDs;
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

    public override Achievements.AchievementOutput[] AchievementOutputs => ImprovementSettings.Settingses.Select(x => x.Output).ToArray();

    public override int GetValueFor(Achievements.AchievementOutput output) => 0;

    /// <summary>
    /// Array Equals compares references, so this finds the setting whose own QuestIDs array is
    /// passed in. It returns null when none matches.
    /// </summary>
    private Achievements.AchievementOutput GetOutput(string[] questID) => ImprovementSettings.Settingses.FirstOrDefault(x => x.QuestIDs.Equals(questID))?.Output;
    
    public override void Apply(PlayerStateBehaviour player)
    {
        base.Apply(player);
        if (AchievementOutputs.All(x => IsCompleted(x.Id))) return;

        foreach (var setting in ImprovementSettings.Settingses.Where(x => !IsCompleted(x.Output.Id)))
        {
            // SelectManyLatest switches to the newest quest's OnCompleted. Unlock runs on every
            // completion before the ID filter, so any finished quest unlocks this output, while
            // only a listed ID completes it.
            questManager.CurrentQuest.Where(x => x != null).SelectManyLatest(x => x.OnCompleted)
                .Do(_ =>
                {
                    Unlock(GetOutput(setting.QuestIDs));
                })
                .Where(id => setting.QuestIDs.Contains(id))
                .Subscribe(_ =>
                {
                    Complete(GetOutput(setting.QuestIDs));
                })
                .AddTo(disposable);
        }
    }

    [Serializable]
    public class InnerData
    {
    }
}
