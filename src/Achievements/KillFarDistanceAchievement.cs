/*
 * Counts kills made at or beyond configured distances, one count per output, stored in permanent
 * data keyed by output Id. Apply subscribes to the player's kills and measures the straight-line
 * distance between player and target at kill time. Every uncompleted setting whose threshold is
 * met is unlocked and has its count raised. The output completes once its count reaches
 * CurrentMaxValue. GetValueFor reads the same dictionary.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using TypeReferences;
using UniRx;

namespace Achievements
{
    public class KillFarDistanceAchievement : Achievement<KillFarDistanceAchievement.Settings,
        KillFarDistanceAchievement.ResetableData, KillFarDistanceAchievement.PermanentData>
    {
        [Serializable]
        public class Settings : AchievementSettings
        {
            [Serializable]
            public class Setting
            {
                public float DistanceForKill;
                public AchievementOutput Output;
            }
            
            [Inherits(typeof(PlayerStateBehaviour))]
            public TypeReference[] PlayerTypes;
            public List<Setting> Settingses = new List<Setting>();
        }

        public override AchievementOutput[] AchievementOutputs =>
            ImprovementSettings.Settingses.Select(x => x.Output).ToArray();

        [Serializable]
        public class ResetableData : AchievementResetableData
        {
        }

        [Serializable]
        public class PermanentData : AchievementPermanentData
        {
            /// <summary>
            /// Keyed by output Id; written by the kill handler and read by GetValueFor.
            /// </summary>
            public Dictionary<string, int> KilledByDistanceCount = new Dictionary<string, int>();
        }

        public override int GetValueFor(AchievementOutput output)
        {
            var setting = ImprovementSettings.Settingses.First(x => x.Output == output);
            // An output with no entry yet reads as zero.
            return ImprovementPermanentData.KilledByDistanceCount.TryGetValue(setting.Output.Id, out var count)
                ? count
                : 0;
        }

        public KillFarDistanceAchievement(Settings improvementSettings, ResetableData resetableData, PermanentData permanentData) : base(
                improvementSettings, resetableData, permanentData)
        {
        }

        public override void Apply(PlayerStateBehaviour player)
        {
            base.Apply(player);

            if (AchievementOutputs.All(x => IsCompleted(x.Id)))
                return;

            // Only exact matches of the listed player types are tracked.
            if (!ImprovementSettings.PlayerTypes.Select(x => x.Type).Contains(player.GetType()))
                return;

            // Kills without a target are dropped before the distance is read.
            player.OnKill.Where(x => x.RawData.Target != null)
                .Subscribe(damage =>
                {
                    // One kill can satisfy several settings: a kill at 30 units meets both a 10
                    // and a 25 unit threshold.
                    var settings = ImprovementSettings.Settingses.Where(setting =>
                        Vector3.Distance(player.transform.position, damage.RawData.Target.GameObject.transform.position) >=
                        setting.DistanceForKill
                        && !IsCompleted(setting.Output.Id));

                    foreach (var setting in settings)
                    {
                        // Unlock runs on every qualifying kill, including when the output is
                        // already unlocked.
                        Unlock(setting.Output);

                        if (ImprovementPermanentData.KilledByDistanceCount.TryGetValue(setting.Output.Id, out var count))
                        {
                            // count is a local copy of the stored int, so the incremented value
                            // must be written back.
                            count++;

                            ImprovementPermanentData.KilledByDistanceCount[setting.Output.Id] = count;

                            if (count >= setting.Output.CurrentMaxValue)
                            {
                                Complete(setting.Output);
                            }
                        }
                        else
                        {
                            ImprovementPermanentData.KilledByDistanceCount[setting.Output.Id] = 1;
                        }
                    }
                }).AddTo(disposable);
        }
    }
}
