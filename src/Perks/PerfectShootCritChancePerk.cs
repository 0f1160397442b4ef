/*
 * On each perfect shot, the perk adds level-scaled crit chance to the shot's additive crit chance.
 * The value is integer and in percent units, and it is added directly without further scaling.
 */
using System;
using UniRx;
using Projectiles;
using Custom;

namespace Perks
{
    public class PerfectShootCritChancePerk : Perk<PerfectShootCritChancePerk.Settings, PerkData>
    {
        public PerfectShootCritChancePerk(Settings improvementSettings, PerkData improvementData) : 
            base(improvementSettings, improvementData)
        {
        }
        
        public override float DescriptionValue => CalculateValue();
        public override string Measure => "%";

        
        public override void Apply(PlayerStateBehaviour player)
        {
            base.Apply(player);
            // The bonus is applied to the shot object itself, not to individual hits.
            player.OnPerfectShoot.Subscribe(x => x.CritChanceAdditive += CalculateValue())
                .AddTo(disposable);
        }

        private int CalculateValue()
        {
            // This uses integer arithmetic. With the defaults, level 1 gives 50 and level 2 gives
            // 60.
            return ImprovementSettings.CritChance + ImprovementSettings.CritChancePerLevel * (ImprovementSavableData.Level - 1);
        }

        [Serializable]
        public class Settings : PerkSettings
        {
            public int CritChance = 50;
            public int CritChancePerLevel = 10;
        }
    }
}
