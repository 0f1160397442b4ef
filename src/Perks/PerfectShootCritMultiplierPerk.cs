/*
 * Adds crit multiplier to hits from the player's perfect shots. Only the pre-hit stream of the
 * latest perfect shot is followed. Each of its hits gets the level-scaled multiplier added.
 */
using System;
using Models;
using UniRx;
using Custom;

namespace Perks
{
    public class PerfectShootCritMultiplierPerk : Perk<PerfectShootCritMultiplierPerk.Settings, PerkData>
    {
        public PerfectShootCritMultiplierPerk(Settings improvementSettings, PerkData improvementData) : 
            base(improvementSettings, improvementData)
        {
        }
        
        public override float DescriptionValue => CalculateValue() * 100;
        public override string Measure => "%";

        public override void Apply(PlayerStateBehaviour player)
        {
            base.Apply(player);
            // SelectManyLatest drops the previous perfect shot's hit stream as soon as a new
            // perfect shot fires, so earlier projectiles stop receiving the bonus.
            player.OnPerfectShoot.SelectManyLatest(x => x.OnPreHit)
                .Subscribe(x => x.CritMultiplier += CalculateValue())
                .AddTo(disposable);
        }

        private float CalculateValue()
        {
            // With the defaults, level 1 gives 1.5, shown as 150, and level 3 gives 2.1.
            return ImprovementSettings.CritMultiplier + ImprovementSettings.CritMultiplierPerLevel * (ImprovementSavableData.Level - 1);
        }
        
        [Serializable]
        public class Settings : PerkSettings
        {
            public float CritMultiplier = 1.5f;
            public float CritMultiplierPerLevel = 0.3f;
        }
    }
}
