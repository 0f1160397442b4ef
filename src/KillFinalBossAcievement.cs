/*
 * Completes a single output when a kill reported by the player's OnKill stream targets an object
 * carrying a FinalBoss communicator. Once the output is completed, Apply does nothing beyond the
 * base setup. Otherwise the subscription lives in the shared disposable. No progress is tracked,
 * so GetValueFor returns 0.
 */
using System;
using System.Linq;
using Actors.Enemies.Bosses;
using Communicate;
using Models;
using Sirenix.OdinInspector;
using UniRx;
using UnityEngine;
using Zenject;

public class KillFinalBossAcievement : Achievements.Achievement<KillFinalBossAcievement.Settings, KillFinalBossAcievement.ResetableData, KillFinalBossAcievement.PermanentData>
{
    #region Costructor
    public KillFinalBossAcievement(Settings improvementSettings, ResetableData resetableData, PermanentData improvementPermanentData) : base(improvementSettings, resetableData, improvementPermanentData)
    {
    }
    #endregion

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

    public override void Apply(PlayerStateBehaviour player)
    {
        base.Apply(player);
        if(AchievementOutputs.All(x=> IsCompleted(x.Id))) return;

        player.OnKill
            .Where(damage =>
            {
                if (damage.IsKilled)
                {
                    // RawData is null-checked before Target is read. A missing target or a
                    // non-kill event falls through to false.
                    if (damage.RawData?.Target != null)
                    {
                        // TryGetComponent yields an ICommunicate component from the target's
                        // GameObject, and only that one is tested against FinalBoss.
                        if (damage.RawData.Target.GameObject.TryGetComponent(out ICommunicate comminfo))
                        {
                            return comminfo is FinalBoss;
                        }
                    }
                }
                
                return false;
            })
            .Do(_ =>
            {
                // The work happens in Do with an empty Subscribe, so Unlock and Complete run for
                // each matching kill.
                Unlock(ImprovementSettings.Output);
                Complete(ImprovementSettings.Output);
            })
            .Subscribe()
            .AddTo(disposable);
    }

    [Serializable]
    public class InnerData
    {
    }
}
