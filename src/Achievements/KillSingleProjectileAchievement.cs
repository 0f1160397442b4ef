/*
 * Rewards several kills made by one projectile. For each shot arrow, the kills among its hits are
 * numbered 1, 2, 3 and so on until the arrow is disposed. Each number is checked against the
 * settings for the player's type. Those settings are unlocked, and the ones whose CurrentMaxValue
 * is reached are completed.
 */
using System;
using Models;
using System.Collections.Generic;
using System.Linq;
using TypeReferences;
using UniRx;

namespace Achievements
{
    public class KillSingleProjectileAchievement : Achievement<KillSingleProjectileAchievement.Settings,
        KillSingleProjectileAchievement.ResetableData, KillSingleProjectileAchievement.PermanentData>
    {
        [Serializable]
        public class Settings : AchievementSettings
        {
            [Serializable]
            public class Setting
            {
                [Inherits(typeof(PlayerStateBehaviour))]
                public TypeReference PlayerTypeForKill;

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
        }

        public override int GetValueFor(AchievementOutput output)
        {
            return 0;
        }

        public KillSingleProjectileAchievement(Settings improvementSettings, ResetableData resetableData, PermanentData permanentData) : base(
                improvementSettings, resetableData, permanentData)
        {
        }

        public override void Apply(PlayerStateBehaviour player)
        {
            base.Apply(player);

            if (AchievementOutputs.All(x => IsCompleted(x.Id)))
                return;

            // The PlayerTypes list gates tracking as a whole, in addition to each setting's own
            // player type.
            if (!ImprovementSettings.PlayerTypes.Select(x => x.Type).Contains(player.GetType()))
                return;

            // SelectTo maps every kill to 1, and the unseeded Scan passes the first 1 through and
            // adds one per later kill. The count is kept per arrow, so it restarts with each shot.
            // Example: an arrow killing three enemies emits 1, 2, 3, completing a setting whose
            // CurrentMaxValue is 3 on the third kill.
            player.OnShoot.SelectMany(arrow => arrow.OnHit.TakeUntil(arrow.OnDispose).Where(damage => damage.IsKilled)
                .SelectTo(1).Scan((i, _) => i + 1)).Subscribe(killCount =>
            {
                // Settings require an exact player type match, so one with no type set never
                // matches.
                var settings = ImprovementSettings.Settingses.Where(x =>
                    x.PlayerTypeForKill.Type == player.GetType() && !IsCompleted(x.Output.Id));

                foreach (var setting in settings)
                {
                    // Any kill unlocks, even a single kill from the arrow.
                    Unlock(setting.Output);

                    if (killCount >= setting.Output.CurrentMaxValue)
                    {
                        Complete(setting.Output);
                    }
                }
            }).AddTo(disposable);
        }
    }
}
