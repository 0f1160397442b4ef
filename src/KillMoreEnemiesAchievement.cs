/*
 * Completes outputs when the player kills enough enemies with one use of a configured ultimate.
 * Apply exits unless the player's exact runtime type is in PlayerTypes. It then subscribes for
 * each still-incomplete setting, each with its own kill counter held in the closure, so counts are
 * not saved between Apply calls. Each use of the matching ultimate opens a counting window that
 * later events can close.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Actors.Enemies.Bosses;
using Buffs;
using Models;
using Sirenix.OdinInspector;
using TypeReferences;
using UniRx;
using UnityEngine;
using Zenject;

public class KillMoreEnemiesAchievement : Achievements.Achievement<KillMoreEnemiesAchievement.Settings, KillMoreEnemiesAchievement.ResetableData, KillMoreEnemiesAchievement.PermanentData>
{
    #region Costructor
    public KillMoreEnemiesAchievement(Settings improvementSettings, ResetableData resetableData, PermanentData improvementPermanentData) : base(improvementSettings, resetableData, improvementPermanentData)
    {
    }
    #endregion

    [Serializable]
    public class Settings : Achievements.AchievementSettings
    {
        [Inherits(typeof(PlayerStateBehaviour))]
        public TypeReference[] PlayerTypes;
        public List<Setting> Settingses = new List<Setting>();
        
        [Serializable]
        public class Setting
        {
            public int UnlockCount;
            [Inherits(typeof(WeaponUltimate))]
            public TypeReference UltimateType;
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
    }

    public override Achievements.AchievementOutput[] AchievementOutputs => ImprovementSettings.Settingses.Select(x => x.Output).ToArray();
    public override int GetValueFor(Achievements.AchievementOutput output) => 0;
    
    public override void Apply(PlayerStateBehaviour player)
    {
        base.Apply(player);
        if (AchievementOutputs.All(x => IsCompleted(x.Id))) return;

        // GetType equality means a subclass of a listed player type does not match.
        if(!ImprovementSettings.PlayerTypes.Select(x=> x.Type).Contains(player.GetType())) return;
        
        foreach (var setting in ImprovementSettings.Settingses.Where(x => !IsCompleted(x.Output.Id)))
        {
            // Shared by the pipeline below and reset on every matching ultimate use.
            int count = 0;
            
            player.UltimateManager.OnUltimateUse
                .Where(ultimate => ultimate.GetType() == setting.UltimateType.Type)
                .Do(_ =>
                {
                    count = 0;
                })
                .SelectManyLatest(_ => eventManager.OnEnemyDiedEvent.TakeUntil(player.OnPreHit.Where(x=> x.StatDamageSource != DamageSource.Ultimate)))
                .Where(data => data.StatDamageSource == DamageSource.Ultimate)
                .Select(_ => ++count)
                .Where(x => x >= setting.UnlockCount)
                .Do(_ =>
                {
                    Unlock(setting.Output);
                })
                .Where(x => x >= setting.Output.CurrentMaxValue)
                .Subscribe(_ =>
                {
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
