/*
 * Completes an output when a listed player makes enough blocks with the second flag set inside one
 * short time window. Apply filters by exact player type, skips completed outputs, then builds a
 * single OnBlocked subscription held by the base disposable.
 */
using System.Linq;
using TypeReferences;
using UniRx;
using UnityEngine;

namespace Achievements
{
    public class SimultaneouslyParryAchievement : Achievement<SimultaneouslyParryAchievement.Settings,
        SimultaneouslyParryAchievement.ResetableData,
        SimultaneouslyParryAchievement.PermanentData>
    {
        [System.Serializable]
        public class Settings : AchievementSettings
        {
            [Inherits(typeof(PlayerStateBehaviour))]
            public TypeReference[] PlayerTypes;
            public AchievementOutput Output;
            /// <summary>
            /// Minimum number of qualifying blocks that must land in one buffer window.
            /// </summary>
            public int ParryCount = 2;
            /// <summary>
            /// Window length in seconds, used both to group blocks and to throttle completions.
            /// </summary>
            public float TimingWindowForParry = 0.4f;
        }

        [System.Serializable]
        public class ResetableData : AchievementResetableData
        {
        }

        [System.Serializable]
        public class PermanentData : AchievementPermanentData
        {
        }

        public override AchievementOutput[] AchievementOutputs => new AchievementOutput[] { ImprovementSettings.Output };

        public override int GetValueFor(AchievementOutput output)
        {
            return 0;
        }

        public SimultaneouslyParryAchievement(Settings improvementSettings, ResetableData resetableData,
            PermanentData permanentData) : base(improvementSettings, resetableData, permanentData)
        {
        }

        public override void Apply(PlayerStateBehaviour player)
        {
            base.Apply(player);

            if (!ImprovementSettings.PlayerTypes.Any(x => x.Type == player.GetType()))
            {
                return;
            }

            if (IsCompleted(ImprovementSettings.Output.Id))
            {
                return;
            }

            // Every qualifying block unlocks the output, then blocks are grouped into back-to-back
            // fixed windows counted from subscription; with 0.4 and 2, blocks at 0.1 and 0.3 share
            // a window and complete, while 0.35 and 0.45 fall into separate windows.
            player.OnBlocked
                .Where(x => x.Item2)
                .Do(_ => { Unlock(ImprovementSettings.Output); })
                .Buffer(System.TimeSpan.FromSeconds(ImprovementSettings.TimingWindowForParry))
                .Where(buffer => buffer.Count >= ImprovementSettings.ParryCount)
                .ThrottleFirst(System.TimeSpan.FromSeconds(ImprovementSettings.TimingWindowForParry))
                .Subscribe(_ => { Complete(ImprovementSettings.Output); })
                .AddTo(disposable);
        }
    }
}
