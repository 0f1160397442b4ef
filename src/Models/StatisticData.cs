/*
 * Collects statistic counters for one player type, split into enemy, location, POI, artifact,
 * potion and rune categories, each a dictionary keyed by a type string. Every category offers an
 * Update that merges a delta: the first call for a key inserts a new entry, and later calls add
 * the given counts field by field onto the stored ones. Where entries are structs, the changed
 * copy is written back into the dictionary, because TryGetValue hands out a copy. Some counts use
 * -1 to mean not supplied, which leaves the stored value unchanged or starts it at zero.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Models {
    [Serializable]
    public class StatisticData {
        public string PlayerType;
        public EnemiesData EnemiesStats;
        public LocationData LocationStats;
        public POIStatsData PoiStats;
        public ArtifactsStatsData ArtifactsStats;
        public PotionsStatsData PotionsStats;
        public RunesStatsData RunesStats;

        public StatisticData(string playerType, EnemiesData enemiesData, LocationData locationData,
        POIStatsData poiStats, ArtifactsStatsData artifactsStats, PotionsStatsData potionsStats, RunesStatsData runesStats) {
            PlayerType = playerType;
            EnemiesStats = enemiesData;
            LocationStats = locationData;
            PoiStats = poiStats;
            ArtifactsStats = artifactsStats;
            PotionsStats = potionsStats;
            RunesStats = runesStats;
        }

        [Serializable]
        public class EnemiesData {
            /// <summary>
            /// Keyed by enemy type; a null type passed to Update throws from the dictionary lookup.
            /// </summary>
            public Dictionary<string, EnemyStatData> Enemies;

            public EnemiesData() {
                Enemies = new Dictionary<string, EnemyStatData>();
            }

            /// <summary>
            /// Merges one observation for an enemy type. An existing entry is forwarded to
            /// EnemyStatData.Update, which takes its arguments in a different order
            /// (playerKillsCount before blockStat), so keep each argument's meaning when editing
            /// either call. A new entry is built directly from the arguments instead.
            /// </summary>
            public void Update(string enemyType, DamageSource source = DamageSource.None, EnemyStatData.SourceStat sourceStat = new(), EnemyStatData.BlockStat blockStat = new(), int playerKillsCount = -1) {
                if (Enemies.TryGetValue(enemyType, out var v)) {
                    v.Update(source, sourceStat, playerKillsCount, blockStat);
                    Enemies[enemyType] = v;
                    return;
                }

                // -1 means no kill count was given, so a new entry starts at zero; for example,
                // playerKillsCount 3 stores 3.
                int killsCount = playerKillsCount == -1 ? 0 : playerKillsCount;
                var deathSources = new Dictionary<DamageSource, EnemyStatData.SourceStat>();
                var blockSources = new Dictionary<DamageSource, EnemyStatData.BlockStat>();
                // Only this first-time path skips DamageSource.None; once an entry exists,
                // EnemyStatData.Update records a None key like any other source.
                if (source != DamageSource.None) {
                    deathSources.Add(source, sourceStat);
                    blockSources.Add(source, blockStat);
                }
                Enemies.Add(enemyType, new EnemyStatData(killsCount, deathSources, blockSources));
            }

            /// <summary>
            /// Counters for one enemy type: kills credited to the player, plus per-damage-source
            /// death and block tallies.
            /// </summary>
            [Serializable]
            public class EnemyStatData {
                public int PlayerKillsCount;
                public Dictionary<DamageSource, SourceStat> DeathSources;
                public Dictionary<DamageSource, BlockStat> BlockSources;

                /// <summary>
                /// Totals are recomputed on each read by summing every source; for example,
                /// KilledCount 2 from one source and 3 from another gives DeathCount 5.
                /// </summary>
                public int DeathCount => DeathSources.Sum(x => x.Value.KilledCount);
                public int BlockCount => BlockSources.Sum(x => x.Value.BlockedCount);
                public int ParryCount => BlockSources.Sum(x => x.Value.ParryCount);

                public EnemyStatData() {
                    DeathSources = new Dictionary<DamageSource, SourceStat>();
                    BlockSources = new Dictionary<DamageSource, BlockStat>();
                }

                /// <summary>
                /// Copies the given dictionaries into new ones, so the caller's maps are not shared
                /// with this entry.
                /// </summary>
                public EnemyStatData(int playerKillsCount, IDictionary<DamageSource, SourceStat> deathSources, IDictionary<DamageSource, BlockStat> blockSources) {
                    PlayerKillsCount = playerKillsCount;
                    DeathSources = new Dictionary<DamageSource, SourceStat>(deathSources);
                    BlockSources = new Dictionary<DamageSource, BlockStat>(blockSources);
                }

                /// <summary>
                /// Adds a delta for one source to both the death and block maps, creating the
                /// source entry from the delta when it is absent; default struct arguments add
                /// zero.
                /// </summary>
                public void Update(DamageSource source = DamageSource.None, SourceStat sourceStat = new(), int playerKillsCount = -1, BlockStat blockStat = new()) {
                    if (DeathSources.TryGetValue(source, out var v)) {
                        v.CriticalCount += sourceStat.CriticalCount;
                        v.KilledCount += sourceStat.KilledCount;
                        // SourceStat is a struct, so v is a copy and must be stored back; for
                        // example, stored {Killed 2, Critical 1} plus {1, 1} becomes {3, 2}.
                        DeathSources[source] = v;
                    } else {
                        DeathSources.Add(source, sourceStat);
                    }

                    if (BlockSources.TryGetValue(source, out var v1)) {
                        v1.BlockedCount += blockStat.BlockedCount;
                        v1.ParryCount += blockStat.ParryCount;
                        BlockSources[source] = v1;
                    } else {
                        BlockSources.Add(source, blockStat);
                    }

                    // Unlike the new-entry path, which assigns the count, this adds it; -1 leaves
                    // the kill total untouched.
                    if (playerKillsCount != -1) {
                        PlayerKillsCount += playerKillsCount;
                    }
                }

                [Serializable]
                public struct BlockStat {
                    public int BlockedCount;
                    public int ParryCount;
                }

                [Serializable]
                public struct SourceStat {
                    public int KilledCount;
                    public int CriticalCount;
                }
            }
        }

        [Serializable]
        public class LocationData {
            /// <summary>
            /// Merges location counters; enterCount and deathCount of -1 mean not supplied, while
            /// the room counts have no such marker and a default struct adds zero.
            /// </summary>
            public void Update(string location, int enterCount = -1,int deathCount = -1, LocationStatData.RoomStatData roomStatData = new()) {
                if (Locations.TryGetValue(location, out var v)) {
                    v.Update(enterCount, deathCount, roomStatData);
                    Locations[location] = v;
                    return;
                }

                // A first entry maps -1 to zero and stores the room counts as given.
                var statData = new LocationStatData() {
                    DeathCount = deathCount == -1 ? 0 : deathCount,
                    EnterCount = enterCount == -1 ? 0 : enterCount,
                    RoomStatsData = roomStatData
                };
                
                Locations.Add(location, statData);
            }

            /// <summary>
            /// Created by the field initializer on construction, so Update works right after new.
            /// </summary>
            public Dictionary<string, LocationStatData> Locations = new ();

            [Serializable]
            public class LocationStatData {
                public int EnterCount;
                public int DeathCount;

                public RoomStatData RoomStatsData;
                
                /// <summary>
                /// Adds only the enter and death counts that were supplied, then always adds both
                /// room counters.
                /// </summary>
                public void Update(int enterCount = -1, int deathCount = -1, RoomStatData roomStatData = new()) {
                    if (enterCount != -1) {
                        EnterCount += enterCount;
                    }

                    if (deathCount != -1) {
                        DeathCount += deathCount;
                    }

                    // RoomStatsData is a struct field, so += updates it in place without a
                    // write-back.
                    RoomStatsData.EnterAllRoomCount += roomStatData.EnterAllRoomCount;
                    RoomStatsData.EnterNewRoomCount += roomStatData.EnterNewRoomCount;
                }

                [Serializable]
                public struct RoomStatData {
                    public int EnterAllRoomCount;
                    public int EnterNewRoomCount;
                }
            }
        }

        [Serializable]
        public class POIStatsData {
            /// <summary>
            /// POIStatData is a struct, so the increased copy is stored back; a first call inserts
            /// a fresh struct holding just ApplyCount.
            /// </summary>
            public void Update(string poiType, POIStatData statData) {
                if (Poi.TryGetValue(poiType, out var v)) {
                    v.ApplyCount += statData.ApplyCount;
                    Poi[poiType] = v;
                    return;
                }
                Poi.Add(poiType, new POIStatData() {ApplyCount = statData.ApplyCount});
            }
            public Dictionary<string, POIStatData> Poi = new();
            
            [Serializable]
            public struct POIStatData {
                public int ApplyCount;
            }
        }
        
        [Serializable]
        public class ArtifactsStatsData {
            /// <summary>
            /// Both artifact counters are added to the stored copy, which is then written back; a
            /// new artifact type starts from the given counts.
            /// </summary>
            public void Update(string artifactType, ArtifactStatData artifactStatData) {
                if (Artifacts.TryGetValue(artifactType, out var v)) {
                    v.TakeCount += artifactStatData.TakeCount;
                    v.ApplyActiveCount += artifactStatData.ApplyActiveCount;
                    Artifacts[artifactType] = v;
                    return;
                }
                Artifacts.Add(artifactType, new ArtifactStatData() {TakeCount = artifactStatData.TakeCount, ApplyActiveCount = artifactStatData.ApplyActiveCount});
            }
            
            public Dictionary<string, ArtifactStatData> Artifacts = new();

            [Serializable]
            public struct ArtifactStatData {
                public int TakeCount;
                public int ApplyActiveCount;
            }
        }

        [Serializable]
        public class PotionsStatsData {
            /// <summary>
            /// Adds TakeCount and PositiveCount to the potion type's entry, or inserts them as the
            /// first values for a new type.
            /// </summary>
            public void Update(string potionType, PotionStatData potionStatData) {
                if (Potions.TryGetValue(potionType, out var v)) {
                    v.TakeCount += potionStatData.TakeCount;
                    v.PositiveCount += potionStatData.PositiveCount;
                    Potions[potionType] = v;
                    return;
                }
                Potions.Add(potionType, new PotionStatData() {TakeCount = potionStatData.TakeCount, PositiveCount = potionStatData.PositiveCount});
            }
            
            public Dictionary<string, PotionStatData> Potions = new();

            [Serializable]
            public struct PotionStatData {
                public int PositiveCount;
                public int TakeCount;
            }
        }
        
        [Serializable]
        public class RunesStatsData {
            /// <summary>
            /// Keyed by effect type; adds both skill apply counts to an existing entry, or inserts
            /// them as the first values.
            /// </summary>
            public void Update(string effectType, RuneStatData runeStatData) {
                if (Runes.TryGetValue(effectType, out var v)) {
                    v.FirstSkillApplyCount += runeStatData.FirstSkillApplyCount;
                    v.SecondSkillApplyCount += runeStatData.SecondSkillApplyCount;
                    Runes[effectType] = v;
                    return;
                }
                Runes.Add(effectType, new RuneStatData() {FirstSkillApplyCount = runeStatData.FirstSkillApplyCount, SecondSkillApplyCount = runeStatData.SecondSkillApplyCount});
            }
            
            public Dictionary<string, RuneStatData> Runes = new();

            [Serializable]
            public struct RuneStatData {
                public int FirstSkillApplyCount;
                public int SecondSkillApplyCount;
            }
        }
    }
}
