/*
 * Unlocks and then completes a single achievement output once the player holds enough artifacts
 * whose first buff is of the same type. Apply subscribes to each artifact added to the player's
 * artifact manager and ignores artifacts led by a RandomChangeValueBuff or
 * PositiveChangeValueBuff. For each other artifact it counts the held artifacts sharing that
 * first-buff type and compares the count with UnlockCount and the output's CurrentMaxValue. The
 * subscription is tied to the base class's disposable.
 */
using System;
using Buffs;
using UniRx;
using UnityEngine;
using System.Linq;

namespace Achievements
{
    public class ArtifactAchievement : Achievement<ArtifactAchievement.Settings, ArtifactAchievement.ResetableData, ArtifactAchievement.PermanentData>
    {
        public ArtifactAchievement(Settings improvementSettings, ResetableData resetableData, PermanentData improvementPermanentData) :
            base(improvementSettings, resetableData, improvementPermanentData) {}

        public override AchievementOutput[] AchievementOutputs => new[] { ImprovementSettings.AchievementSetting.Output };

        /// <summary>
        /// Progress is never reported as a value; this achievement only tracks its unlock and
        /// completion state.
        /// </summary>
        public override int GetValueFor(AchievementOutput output) => 0;

        public override void Apply(PlayerStateBehaviour player)
        {
            base.Apply(player);

            // Once every output is completed, no subscription is made, so later artifacts cause no
            // work.
            if (AchievementOutputs.All(x => IsCompleted(x.Id)))
                return;

            // With UnlockCount 3 and CurrentMaxValue 5, adding a third artifact of one buff type
            // gives a count of 3 and unlocks the output. A fifth gives 5 and also completes it,
            // while counts 3 and 4 stop at the second filter.
            player.ArtifactManager.Improvements.ObserveAdd().Where(x => x.Value.Buffs.First().GetType() != typeof(RandomChangeValueBuff) && x.Value.Buffs.First().GetType() != typeof(PositiveChangeValueBuff))
                .Select(x => player.ArtifactManager.Improvements.Count(artifact => artifact.Buffs.First().GetType() == x.Value.Buffs.First().GetType())).Where(x => x >= ImprovementSettings.AchievementSetting.UnlockCount)
                .Do(_ => Unlock(ImprovementSettings.AchievementSetting.Output))
                .Where(x => x >= ImprovementSettings.AchievementSetting.Output.CurrentMaxValue)
                .Do(_ => Complete(ImprovementSettings.AchievementSetting.Output))
                .Subscribe().AddTo(disposable);
        }

        [Serializable]
        public class Settings : AchievementSettings
        {
            public Setting AchievementSetting = new Setting();

            [Serializable]
            public class Setting
            {
                public int UnlockCount;
                public AchievementOutput Output;
            }
        }
        [Serializable]
        public class ResetableData : AchievementResetableData
        {
        }

        [Serializable]
        public class PermanentData : AchievementPermanentData
        {
        }

        [Serializable]
        public class InnerData
        {
        }
    }
}
