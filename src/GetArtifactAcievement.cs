/*
 * Completes an output when the player gets an artifact whose first buff has the configured type.
 * Unless every output is already completed, Apply subscribes to the artifact manager's streams for
 * each setting. Every subscription calls Unlock and then Complete at once, because no progress is
 * counted. The KoshcheiSword setting differs: it watches only actionable artifacts, and it also
 * needs LatexGloves among the current improvements.
 */
using System;
using System.Linq;
using Buffs;
using Sirenix.OdinInspector;
using TypeReferences;
using UniRx;
using Zenject;

public class GetArtifactAcievement : Achievements.Achievement<GetArtifactAcievement.Settings, GetArtifactAcievement.ResetableData, GetArtifactAcievement.PermanentData>
{
    #region Costructor
    public GetArtifactAcievement(Settings improvementSettings, ResetableData resetableData, PermanentData improvementPermanentData) : base(improvementSettings, resetableData, improvementPermanentData)
    {
    }
    #endregion

    [Serializable]
    public class Settings : Achievements.AchievementSettings
    {
        public Setting[] AchievementSettings;

        [Serializable]
        public class Setting
        {
            /// <summary>
            /// Restricted to Buff-derived types; its Type is compared against the runtime type of
            /// an artifact's first buff.
            /// </summary>
            [Inherits(typeof(Buff<,>))]
            public TypeReference Artifact;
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

    public override Achievements.AchievementOutput[] AchievementOutputs => ImprovementSettings.AchievementSettings.Select(x => x.Output).ToArray();

    public override int GetValueFor(Achievements.AchievementOutput output) => 0;

    public override void Apply(PlayerStateBehaviour player)
    {
        base.Apply(player);
        if (AchievementOutputs.All(x => IsCompleted(x.Id))) return;

        foreach (var setting in ImprovementSettings.AchievementSettings)
        {
            // For this type only the actionable stream is watched. The gloves check reads the
            // Improvements collection at the moment the sword arrives, so adding the gloves later
            // triggers nothing until Actionable emits again.
            if (setting.Artifact.Type == typeof(KoshcheiSword))
            {
                player.ArtifactManager.Actionable
                    .Where(x => x != null)
                    .Where(x => x.Buffs.First().GetType() != typeof(RandomChangeValueBuff))
                    .Where(x => x.Buffs.First().GetType() != typeof(PositiveChangeValueBuff))
                    .Where(x => x.Buffs.First().GetType() == setting.Artifact.Type)
                    .Where(_ => player.ArtifactManager.Improvements.Any(x => x.Buffs.First().GetType() == typeof(LatexGloves)))
                    .Subscribe(_ =>
                    {
                        Unlock(setting.Output);
                        Complete(setting.Output);
                    })
                    .AddTo(disposable);

            }
            else
            {
                // ObserveAdd reports only artifacts added after this subscription, and only the
                // first buff of each is examined. Because of the two exclusion filters, a setting
                // whose type is RandomChangeValueBuff or PositiveChangeValueBuff never fires.
                player.ArtifactManager.Improvements.ObserveAdd()
                    .Where(x => x.Value.Buffs.First().GetType() != typeof(RandomChangeValueBuff))
                    .Where(x=> x.Value.Buffs.First().GetType() != typeof(PositiveChangeValueBuff))
                    .Where(x => x.Value.Buffs.First().GetType() == setting.Artifact.Type)
                    .Subscribe(_ =>
                    {
                        Unlock(setting.Output);
                        Complete(setting.Output);
                    })
                    .AddTo(disposable);
                
                // The same filters are applied to actionable artifacts, so either source can
                // complete the setting. Null emissions are dropped first.
                player.ArtifactManager.Actionable
                    .Where(x => x != null)
                    .Where(x => x.Buffs.First().GetType() != typeof(RandomChangeValueBuff))
                    .Where(x=> x.Buffs.First().GetType() != typeof(PositiveChangeValueBuff)) 
                    .Where(x => x.Buffs.First().GetType() == setting.Artifact.Type)
                    .Subscribe(_ =>
                    {
                        Unlock(setting.Output);
                        Complete(setting.Output);
                    })
                    .AddTo(disposable);
            }
        }
    }

    [Serializable]
    public class InnerData
    {
    }
}
