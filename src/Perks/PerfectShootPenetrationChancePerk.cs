/*
 * Gives perfect shots a level-scaled chance to gain a fixed penetration count. Each perfect shot
 * rolls a whole number from 1 to 100. If the roll is at or below the chance, the shot's
 * PenetrationCount is set to the configured value. Cancel also clears the shared disposable after
 * the base cancel runs.
 */
using System;
using UniRx;
using UnityEngine;
using Custom;

namespace Perks
{
    public class PerfectShootPenetrationChancePerk : Perk<PerfectShootPenetrationChancePerk.Settings, PerkData>
    {
        public PerfectShootPenetrationChancePerk(Settings settings, PerkData data) : base(settings, data)
        {
        }
        
        public override float DescriptionValue => CalculateValue();
        public override string Measure => "%";

        
        public override void Apply(PlayerStateBehaviour player)
        {
            base.Apply(player);
            // The int overload of Random.Range excludes its upper bound, so rolls run from 1 to
            // 100. A chance of 20 passes on 20 of the 100 possible values.
            player.OnPerfectShoot.Where(_ => UnityEngine.Random.Range(1, 101) <= CalculateValue())
                .Subscribe(x => x.PenetrationCount = ImprovementSettings.PenetrationCount)
                .AddTo(disposable);
        }

        private float CalculateValue()
        {
            // Integer settings summed as a percent: 20 at level 1 and 30 at level 3.
            return ImprovementSettings.PenetrationChance + ImprovementSettings.AdditionPenetrationChancePerLevel * (ImprovementSavableData.Level - 1);
        }

        public override void Cancel()
        {
            base.Cancel();
            disposable?.Clear();
        }

        [Serializable]
        public class Settings : PerkSettings
        {
            public int PenetrationChance = 20;
            public int PenetrationCount = 100;
            public int AdditionPenetrationChancePerLevel = 5;
        }
    }
}
