/*
 * Unlocks its output on the first kill dealt by the first skill. It completes the output when a
 * first-skill hit kills a target that was at full health just before that hit. Only the configured
 * player types are tracked, and both subscriptions go into the shared disposable.
 */
using System;
using System.Linq;
using Models;
using TypeReferences;
using UniRx;

namespace Achievements
{
    public class KillFirstSkillAchievement : Achievement<KillFirstSkillAchievement.Settings, KillFirstSkillAchievement.ResetableData,
        KillFirstSkillAchievement.PermanentData>
    {
        [Serializable]
        public class Settings : AchievementSettings
        {
            [Inherits(typeof(PlayerStateBehaviour))]
            public TypeReference[] PlayerTypes;
            public AchievementOutput Output;
        }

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
            return 0;
        }

        public KillFirstSkillAchievement(Settings improvementSettings, ResetableData resetableData,
            PermanentData permanentData) : base(improvementSettings, resetableData, permanentData)
        {
        }

        public override void Apply(PlayerStateBehaviour player)
        {
            base.Apply(player);

            if (IsCompleted(ImprovementSettings.Output.Id))
                return;

            // Only exact matches of the listed player types are tracked.
            if (!ImprovementSettings.PlayerTypes.Select(x => x.Type).Contains(player.GetType()))
                return;

            // A pre-hit on a StateBehaviour target at maximum health starts a wait for the
            // player's next hit. SelectManyLatest drops an earlier wait when a newer qualifying
            // pre-hit arrives. The awaited hit completes the output only if it killed and its
            // source is FirstSkill.
            player.OnPreHit.Where(damage => damage.Target is StateBehaviour)
                .Where(damage => ((StateBehaviour)damage.Target).StatsManager.Health.IsMaxValue)
                .SelectManyLatest(_ => player.OnHit.First()).Where(damage =>
                    damage.IsKilled && damage.RawData.StatDamageSource == DamageSource.FirstSkill)
                .Subscribe(_ => { Complete(ImprovementSettings.Output); }).AddTo(disposable);

            if (!IsUnlocked(ImprovementSettings.Output.Id))
            {
                // First ends the stream after one first-skill kill, so Unlock runs at most once
                // per Apply.
                player.OnKill.Where(damage => damage.RawData.StatDamageSource == DamageSource.FirstSkill).First()
                    .Subscribe(_ => { Unlock(ImprovementSettings.Output); }).AddTo(disposable);
            }
        }
    }
}
