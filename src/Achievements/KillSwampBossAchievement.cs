/*
 * Unlocks its output when the location stats contain the swamp generation key, and completes it
 * when the player kills a SwampBossHead or SmawpBossTail. The unlock test runs once per Apply
 * against the stats at that moment. The completion listens to the player's kills for as long as
 * the shared disposable lives. No player type filter is applied.
 */
using System;
using System.Linq;
using Actors.Enemies.Bosses;
using Communicate;
using Enemies.Bosses.SwampBoss;
using Models;
using TypeReferences;
using UniRx;

namespace Achievements
{
    public class KillSwampBossAchievement : Achievement<KillSwampBossAchievement.Settings,
        KillSwampBossAchievement.ResetableData, KillSwampBossAchievement.PermanentData>
    {
        [Serializable]
        public class Settings : AchievementSettings
        {
            public AchievementOutput Output;
        }

        public override AchievementOutput[] AchievementOutputs =>
            new AchievementOutput[] { ImprovementSettings.Output };

        [Serializable]
        public class ResetableData : AchievementResetableData
        {
        }

        [Serializable]
        public class PermanentData : AchievementPermanentData
        {
        }

        public override int GetValueFor(AchievementOutput output)
        {
            return 0;
        }

        public KillSwampBossAchievement(Settings improvementSettings, ResetableData resetableData,
            PermanentData permanentData) : base(improvementSettings, resetableData, permanentData)
        {
        }

        public override void Apply(PlayerStateBehaviour player)
        {
            base.Apply(player);

            // A completed output gets neither the unlock check nor the kill subscription.
            if (IsCompleted(ImprovementSettings.Output.Id))
                return;

            // Unlock depends only on the location key being present, not on any kill.
            if (!IsUnlocked(ImprovementSettings.Output.Id) &&
                statisticManager.CurrentStats.LocationStats.Value.Locations.ContainsKey("SwampGeneration"))
            {
                Unlock(ImprovementSettings.Output);
            }

            // A kill counts only with the killed flag, a non-null raw target, and an ICommunicate
            // component on the target that is the head or the tail.
            player.OnKill
                .Where(damage => damage.IsKilled && damage.RawData?.Target != null && damage.RawData.Target.GameObject
                    .TryGetComponent(out ICommunicate target)
                    && (target is SwampBossHead || target is SmawpBossTail))
                .Subscribe(_ => { Complete(ImprovementSettings.Output); })
                .AddTo(disposable);
        }
    }
}
