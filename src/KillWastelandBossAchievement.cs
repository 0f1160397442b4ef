/*
 * Completes a single output when a kill from the player's OnKill stream targets an object whose
 * ICommunicate component is a Lykho. Apply runs the base setup first and stops there when the
 * output is already completed. Unlike KillFinalBossAcievement, the matching kill calls Complete
 * without a prior Unlock, and GetValueFor always reports 0.
 */
using System;
using System.Linq;
using Actors.Enemies;
using Actors.Enemies.Bosses;
using Communicate;
using UniRx;
using UnityEngine;
using Zenject;

public class KillWastelandBossAchievement : Achievements.Achievement<KillWastelandBossAchievement.Settings, KillWastelandBossAchievement.ResetableData, KillWastelandBossAchievement.PermanentData>
{
    [Serializable]
    public class Settings : Achievements.AchievementSettings
    {
        public Achievements.AchievementOutput Output;
    }
    
    [Serializable]
    public class ResetableData : Achievements.AchievementResetableData
    {
    }

    [Serializable]
    public class PermanentData : Achievements.AchievementPermanentData
    {
    }

    public override Achievements.AchievementOutput[] AchievementOutputs => new[] { ImprovementSettings.Output };
    public override int GetValueFor(Achievements.AchievementOutput output) => 0;
    public KillWastelandBossAchievement(Settings improvementSettings, ResetableData resetableData, PermanentData permanentData) : base(improvementSettings, resetableData, permanentData)
    {
    }

    public override void Apply(PlayerStateBehaviour player)
    {
        base.Apply(player);
        
        if(AchievementOutputs.All(x=> IsCompleted(x.Id))) return;
        
        player.OnKill
            .Where(damage =>
            {
                // Only kill events with a non-null raw target are inspected; every other case
                // returns false.
                if (damage.IsKilled)
                {
                    if (damage.RawData?.Target != null)
                    {
                        // Only the ICommunicate component that TryGetComponent finds on the
                        // target's GameObject is tested against Lykho.
                        if (damage.RawData.Target.GameObject.TryGetComponent(out ICommunicate comminfo))
                        {
                            return comminfo is Lykho;
                        }
                    }
                }
                
                return false;
            })
            .Subscribe(_ =>
            {
                Complete(ImprovementSettings.Output);
            })
            .AddTo(disposable);
    }
}
