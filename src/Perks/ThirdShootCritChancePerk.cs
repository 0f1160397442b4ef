/*
 * Perk that adds crit chance to every ShootCountForCrit-th alternate shot. Each OnAltShoot raises
 * a counter kept in the perk's saved data. When the counter reaches the threshold, that shot's
 * data gets the bonus and the counter returns to zero. Cancel clears the counter and the
 * subscriptions.
 */
using System;
using Projectiles;
using UniRx;

namespace Perks
{
    public class ThirdShootCritChancePerk : Perk<ThirdShootCritChancePerk.Settings, ThirdShootCritChancePerk.Data>
    {
        public override float DescriptionValue => CalculateValue();

        public override string Measure => "%";

        public ThirdShootCritChancePerk(Settings settings, Data data) : base(settings, data)
        {
        }

        public override void Apply(PlayerStateBehaviour player)
        {
            base.Apply(player);
            player.OnAltShoot.Subscribe(x =>
            {
                // The counter lives in ImprovementSavableData, not a field, so it is shared with
                // whatever holds that data.
                ImprovementSavableData.ShootedCount++;
                if (ImprovementSavableData.ShootedCount >= ImprovementSettings.ShootCountForCrit)
                {
                    // The bonus is added to the emitted shot itself. With the defaults, the third
                    // alternate shot gets +20 at level 1.
                    x.CritChanceAdditive += CalculateValue();
                    ImprovementSavableData.ShootedCount = 0;
                }
            }).AddTo(disposable);
        }
        
        private int CalculateValue()
        {
            // Integer crit points. Level 1 gives 20, and each level above adds 5, so level 3 gives
            // 30.
            return ImprovementSettings.AdditionalCritChance + ImprovementSettings.AdditionalCritChancePerLevel * (ImprovementSavableData.Level - 1);
        }

        public override void Cancel()
        {
            base.Cancel();
            // Resetting here means a later Apply starts a fresh count.
            ImprovementSavableData.ShootedCount = 0;
            disposable?.Clear();
        }

        [Serializable]
        public class Data : PerkData
        {
            public int ShootedCount;
        }

        [Serializable]
        public class Settings : PerkSettings
        {
            public int AdditionalCritChance = 20;
            public int AdditionalCritChancePerLevel = 5;
            public int ShootCountForCrit = 3;
        }
    }
}
