/*
 * Tracks whether one arrow from a listed player type kills enough enemies. Apply skips unlisted
 * types and completed outputs, unlocks the output once the player owns a
 * PerfectShootPenetrationChancePerk, and subscribes to the arrow stream for the player's class.
 * All subscriptions go into the base disposable.
 */
using System.Linq;
using Perks;
using Projectiles;
using TypeReferences;
using UniRx;
using UnityEngine;

namespace Achievements
{
    public class PenetrationArrowKillAchievement : Achievement<PenetrationArrowKillAchievement.Settings,
        PenetrationArrowKillAchievement.ResetableData,
        PenetrationArrowKillAchievement.PermanentData>
    {
        [System.Serializable]
        public class Settings : AchievementSettings
        {
            /// <summary>
            /// Apply matches the exact runtime type with GetType(), so a subclass of a listed type
            /// is not tracked.
            /// </summary>
            [Inherits(typeof(PlayerStateBehaviour))]
            public TypeReference[] PlayerTypes;
            public AchievementOutput Output;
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

        public PenetrationArrowKillAchievement(Settings improvementSettings, ResetableData resetableData,
            PermanentData permanentData) : base(improvementSettings, resetableData, permanentData)
        {
        }

        public override void Apply(PlayerStateBehaviour player)
        {
            base.Apply(player);

            if (!ImprovementSettings.PlayerTypes.Select(x => x.Type).Contains(player.GetType()))
            {
                return;
            }

            if (IsCompleted(ImprovementSettings.Output.Id))
            {
                return;
            }

            // The perk is checked now for improvements already owned, then again on every added
            // improvement, since it may be gained after Apply runs.
            if (IsUnlocked(ImprovementSettings.Output.Id) == false)
            {
                if (player.PerkManager.Improvements.Any(x => x is PerfectShootPenetrationChancePerk))
                {
                    Unlock(ImprovementSettings.Output);
                }

                player.PerkManager.Improvements.ObserveAdd().Subscribe(_ =>
                {
                    if (player.PerkManager.Improvements.Any(x => x is PerfectShootPenetrationChancePerk))
                    {
                        Unlock(ImprovementSettings.Output);
                    }
                }).AddTo(disposable);
            }

            // Miner arrows come from the alternate shot and Recruit arrows from the normal shot;
            // other listed types only get the unlock logic.
            if (player is Miner)
            {
                // Each arrow has its own counter: kills map to 1 and Scan sums them until the
                // arrow disposes, so kills from different arrows are never pooled. With
                // CurrentMaxValue 3, one arrow emits 1, 2, 3 and its third kill completes the
                // output.
                player.OnAltShoot.SelectMany(arrow => arrow.OnHit
                        .TakeUntil(arrow.OnDispose)
                        .Where(damage => damage.IsKilled)
                        .SelectTo(1)
                        .Scan((i, x) => i + 1))
                    .Where(killCount => killCount >= ImprovementSettings.Output.CurrentMaxValue)
                    .Subscribe(_ => { Complete(ImprovementSettings.Output); }).AddTo(disposable);
            }
            else if (player is Recruit)
            {
                // Same per-arrow kill count as the Miner branch, fed by normal shots.
                player.OnShoot.SelectMany(arrow => arrow.OnHit
                        .TakeUntil(arrow.OnDispose)
                        .Where(damage => damage.IsKilled)
                        .SelectTo(1)
                        .Scan((i, x) => i + 1))
                    .Where(killCount => killCount >= ImprovementSettings.Output.CurrentMaxValue)
                    .Subscribe(_ => { Complete(ImprovementSettings.Output); }).AddTo(disposable);
            }
        }
    }
}
