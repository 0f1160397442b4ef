/*
 * Counts enemy kills from the statistic manager's current stats against per-setting thresholds,
 * each filtered by enemy type, killing player type and damage source. If no cached data exists
 * when Apply runs, it snapshots the current enemy statistics into resetable data. GetValueFor
 * subtracts that snapshot for outputs marked IsForRun, so those count only kills made after the
 * snapshot. Apply subscribes to the enemy stats stream and, on each change, recomputes values,
 * raises OnUpdate, unlocks at CountForUnlock and completes at the output's CurrentMaxValue.
 */
using System;
using Models;
using System.Collections.Generic;
using System.Linq;
using static Models.StatisticData;
using TypeReferences;
using UniRx;

namespace Achievements
{
    public class KillEnemiesAchievement : Achievement<KillEnemiesAchievement.Settings, KillEnemiesAchievement.ResetableData,
        KillEnemiesAchievement.PermanentData>
    {
        public override AchievementOutput[] AchievementOutputs =>
            ImprovementSettings.Settingses.Select(x => x.Output).ToArray();

        [Serializable]
        public class Settings : AchievementSettings
        {
            [Serializable]
            public class Setting
            {
                [Inherits(typeof(EnemyStateBehaviour))]
                public TypeReference EnemyType;
                [Inherits(typeof(PlayerStateBehaviour))]
                public TypeReference PlayerTypeForKill;

                public DamageSource DamageSource;
                public AchievementOutput Output;
                /// <summary>
                /// Threshold for unlocking only; completion is measured against
                /// Output.CurrentMaxValue instead.
                /// </summary>
                public int CountForUnlock = 1;
            }

            /// <summary>
            /// Each entry is found by its output through ==, so an output should appear in only one
            /// entry.
            /// </summary>
            public List<Setting> Settingses = new List<Setting>();
        }

        [Serializable]
        public class ResetableData : AchievementResetableData
        {
            public InnerData Data = new InnerData();
        }

        [Serializable]
        public class PermanentData : AchievementPermanentData
        {
        }

        [Serializable]
        public class InnerData
        {
            /// <summary>
            /// Baseline of enemy statistics captured by CacheValuesFromStatistic and subtracted for
            /// run-scoped outputs.
            /// </summary>
            public EnemiesData EnemiesStatisticData;
        }

        public override int GetValueFor(AchievementOutput output)
        {
            // First throws if no setting holds this output.
            var setting = ImprovementSettings.Settingses.First(x => x.Output == output);

            var type = setting.EnemyType.Type;
            var killedForCurrentSource = 0;
            var killedForAllSource = 0;
            var source = setting.DamageSource;

            // Run-scoped outputs with no enemy type sum the baseline over every enemy, both total
            // deaths and kills from the chosen source. Outputs that are not run-scoped keep both
            // baselines at zero and so report full totals.
            if (setting.Output.IsForRun && type == null)
            {
                foreach (var enemy in ImprovementSavableData.Data.EnemiesStatisticData.Enemies)
                {
                    killedForAllSource += enemy.Value.DeathCount;

                    if (enemy.Value.DeathSources.TryGetValue(source, out var stat))
                    {
                        killedForCurrentSource += stat.KilledCount;
                    }
                }
            }
            else
            {
                // A typed run-scoped output takes the baseline for that one enemy, keyed by the
                // type's ToString. If the enemy is not in the snapshot, the baseline stays zero.
                if (setting.Output.IsForRun && type != null &&
                    ImprovementSavableData.Data.EnemiesStatisticData.Enemies.TryGetValue(type.ToString(), out var enemy))
                {
                    killedForAllSource = enemy.DeathCount;

                    if (enemy.DeathSources.TryGetValue(source, out var stat))
                    {
                        killedForCurrentSource = stat.KilledCount;
                    }
                }
            }

            if (type == null)
            {
                // Example: AllEnemiesDeath of 40 with a summed baseline of 25 yields 15.
                return source == DamageSource.All ? statisticManager.CurrentStats.AllEnemiesDeath - killedForAllSource : 
                    statisticManager.CurrentStats.AllEnemiesDeathBySource(source) - killedForCurrentSource;
            }

            // The indexer throws for a missing key; Apply only reaches this for typed settings
            // whose key is already present.
            var stats = statisticManager.CurrentStats.EnemiesStats.Value.Enemies[type.ToString()];

            if (source == DamageSource.All)
                return stats.DeathCount - killedForAllSource;

            // No kills from this source recorded yet gives zero.
            if (!stats.DeathSources.TryGetValue(source, out var stat2))
                return 0;

            return stat2.KilledCount - killedForCurrentSource;
        }

        public KillEnemiesAchievement(Settings improvementSettings, ResetableData resetableData, PermanentData permanentData) : base(
                improvementSettings, resetableData, permanentData)
        {
        }

        public override void Apply(PlayerStateBehaviour player)
        {
            base.Apply(player);

            // Nothing is subscribed once every output is completed.
            if (AchievementOutputs.All(x => IsCompleted(x.Id)))
                return;

            // The snapshot is taken only when absent, so an existing baseline survives later Apply
            // calls.
            if (ImprovementSavableData.Data?.EnemiesStatisticData == null)
            {
                CacheValuesFromStatistic();
            }

            statisticManager.CurrentStats.EnemiesStats
                .Subscribe(_ =>
                {
                    // A setting is kept if it is not completed, and its player type is unset or
                    // matches exactly. Its enemy type must also be unset or already present in the
                    // stats, which keeps the indexer in GetValueFor from failing.
                    foreach (var killSetting in ImprovementSettings.Settingses.Where(x =>
                                 !IsCompleted(x.Output.Id) &&
                                 (x.PlayerTypeForKill.Type == null ||
                                  x.PlayerTypeForKill.Type == player.GetType()) &&
                                 (x.EnemyType.Type == null ||
                                  statisticManager.CurrentStats.EnemiesStats.Value.Enemies.ContainsKey(x.EnemyType
                                      .Type.ToString()))))
                    {
                        var output = killSetting.Output;
                        var value = GetValueFor(output);

                        // OnUpdate fires for every kept setting on each stats change, even when
                        // its value did not move.
                        OnUpdate.OnNext(output);

                        // Unlock and completion are checked independently, so a single change can
                        // trigger both.
                        if (!IsUnlocked(output.Id) && value >= killSetting.CountForUnlock)
                        {
                            Unlock(output);
                        }

                        if (value >= killSetting.Output.CurrentMaxValue)
                        {
                            Complete(output);
                        }
                    }
                }).AddTo(disposable);
        }

        private void CacheValuesFromStatistic()
        {
            // Entries from a fresh Save are placed in a new dictionary, so enemies added later to
            // the live stats do not appear in the baseline.
            ImprovementSavableData.Data = new InnerData()
            {
                EnemiesStatisticData = new EnemiesData()
                {
                    Enemies = new Dictionary<string, EnemiesData.EnemyStatData>(
                        statisticManager.CurrentStats.Save().EnemiesStats.Enemies)
                }
            };
        }
    }
}
