/*
 * Watches the player's kill-combo count for a whitelisted set of player types. Apply first returns
 * if all outputs are completed or the player's runtime type is not listed in PlayerTypes. Then,
 * for each setting not yet completed, it subscribes to the combo count. Unlocking depends only on
 * the count, but completing also requires the player to be exactly the setting's PlayerType.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TypeReferences;
using UniRx;
using UnityEngine;

public class ComboKillAchievement : Achievements.Achievement<ComboKillAchievement.Settings, ComboKillAchievement.ResetableData, ComboKillAchievement.PermanentData>
{
    public ComboKillAchievement(Settings improvementSettings, ResetableData resetableData, PermanentData improvementPermanentData) : base(improvementSettings, resetableData, improvementPermanentData)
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
        return 0;
    }

    [Serializable]
    public class Settings : Achievements.AchievementSettings
    {
        public List<Setting> Settingses = new List<Setting>();
        /// <summary>
        /// Whitelist checked in Apply; a player whose exact type is absent gets no subscriptions at
        /// all.
        /// </summary>
        [Inherits(typeof(PlayerStateBehaviour))] public TypeReference[] PlayerTypes;
        [Serializable]
        public class Setting
        {
            public int UnlockCount;
            [Inherits(typeof(PlayerStateBehaviour))] public TypeReference PlayerType;
            [Header("Is for run не используется")]
            public Achievements.AchievementOutput Output;
        }
    }

    [Serializable]
    public class ResetableData : Achievements.AchievementResetableData
    {
        public Dictionary<Type, int> WeaponUpgradeData = new Dictionary<Type, int>();
        
    }

    [Serializable]
    public class PermanentData : Achievements.AchievementPermanentData
    {
        public PermanentData()
        {
        }
    }

    public override void Apply(PlayerStateBehaviour player)
    {
        base.Apply(player);
        
        if (AchievementOutputs.All(x=>IsCompleted(x.Id)))
        {
            return;
        }

        // Compares exact runtime types, so subclasses of a listed type are rejected.
        if (ImprovementSettings.PlayerTypes.Select(x=>x.Type).Contains(player.GetType()) == false)
        {
            return;
        }
        
      

        foreach (var setting in ImprovementSettings.Settingses.Where(x=>IsCompleted(x.Output.Id) == false))
        {
            // With UnlockCount 5 and CurrentMaxValue 10, a combo of 5 unlocks for any whitelisted
            // player. A combo of 10 completes only if the player's type equals this setting's
            // PlayerType.
            player.ComboManager.KillCombo.Count.Where(x => x >= setting.UnlockCount).Do(_ =>
            {
                Unlock(setting.Output);
            }).Where(x => x >= setting.Output.CurrentMaxValue && player.GetType() == setting.PlayerType.Type).Subscribe(_ =>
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
