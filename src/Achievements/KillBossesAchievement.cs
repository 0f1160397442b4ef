/*
 * Tracks arrows shot by the configured player types and reacts when one of them kills a boss. A
 * kill by any shot unlocks the single output, and a kill by a perfect shot completes it. Apply
 * adds both subscriptions to the shared disposable after the base setup. IsBossKilled reduces each
 * hit result to whether it killed one of the listed boss components.
 */
using System;
using System.Linq;
using Models;
using Actors.Enemies.Bosses;
using Communicate;
using Enemies.Bosses.SwampBoss;
using UniRx;
using TypeReferences;

namespace Achievements
{
    public class KillBossesAchievement : Achievement<KillBossesAchievement.Settings, KillBossesAchievement.ResetableData,
        KillBossesAchievement.PermanentData>
    {
        [Serializable]
        public class Settings : AchievementSettings
        {
            [Inherits(typeof(PlayerStateBehaviour))]
            public TypeReference[] PlayerTypes;
            public AchievementOutput Output;
        }

        /// <summary>
        /// The single configured output is the only entry, so ids checked below all refer to it.
        /// </summary>
        public override AchievementOutput[] AchievementOutputs => new AchievementOutput[] { ImprovementSettings.Output };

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
            // Progress is not counted; unlock and completion come directly from hit events, so the
            // reported value stays zero.
            return 0;
        }

        public KillBossesAchievement(Settings improvementSettings, ResetableData resetableData, PermanentData permanentData) : base(
                improvementSettings, resetableData, permanentData)
        {
        }

        public override void Apply(PlayerStateBehaviour player)
        {
            base.Apply(player);

            // Once the output is completed, no subscriptions are made at all.
            if (IsCompleted(ImprovementSettings.Output.Id))
                return;

            // Player types are compared by exact runtime type equality, so a subclass of a listed
            // type is not tracked.
            if (!ImprovementSettings.PlayerTypes.Select(x => x.Type).Contains(player.GetType()))
                return;

            if (!IsUnlocked(ImprovementSettings.Output.Id))
            {
                // Each shot's hits are followed only until that arrow is disposed. The unlock path
                // is wired only while the output is still locked.
                player.OnShoot.SelectMany(arrow => arrow.OnHit.TakeUntil(arrow.OnDispose))
                    .Where(IsBossKilled).Subscribe(_ => { Unlock(ImprovementSettings.Output); })
                    .AddTo(disposable);
            }

            player.OnPerfectShoot.SelectMany(arrow => arrow.OnHit.TakeUntil(arrow.OnDispose))
                .Where(IsBossKilled).Subscribe(_ => { Complete(ImprovementSettings.Output); })
                .AddTo(disposable);
        }

        private bool IsBossKilled(DamageResponseData damage)
        {
            // A hit counts only if it killed, has a non-null raw target, and that target's
            // GameObject carries an ICommunicate component; any other hit returns false.
            if (damage.IsKilled && damage.RawData?.Target != null && damage.RawData.Target.GameObject
                    .TryGetComponent(out ICommunicate target))
                return target is Bear ||
                       target is SwampBossHead ||
                       target is SmawpBossTail ||
                       target is Lykho ||
                       target is FinalBoss;

            return false;
        }
    }
}
