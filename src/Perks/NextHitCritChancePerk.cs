/*
 * Adds crit chance to a hit whose damage is higher than the hit before it. Pairwise pairs each
 * pre-hit with the previous one, so the first hit after Apply is never compared or boosted. Only
 * hits with a strictly greater Value than the previous hit get the bonus.
 */
using System;
using Models;
using Player;
using UniRx;
using UnityEngine;
using Custom;

namespace Perks
{
    public class NextHitCritChancePerk : Perk<NextHitCritChancePerk.Settings, PerkData>
    {
        public NextHitCritChancePerk(Settings improvementSettings, PerkData improvementData) : 
            base(improvementSettings, improvementData)
        {
        }
        
        public override float DescriptionValue => CalculateValue();
        public override string Measure => "%";

        
        public override void Apply(PlayerStateBehaviour player)
        {
            base.Apply(player);
            // Equal damage does not qualify. The bonus is added to the current hit's data, not the
            // previous one.
            player.OnPreHit.Pairwise().Where(data => data.Current.Value > data.Previous.Value)
                .Subscribe(x => x.Current.CritChance += CalculateValue())
                .AddTo(disposable);
        }

        private float CalculateValue()
        {
            // The bonus is in percent units: 50 at level 1 and 70 at level 3.
            return ImprovementSettings.CritChancePercent + ImprovementSettings.PercentPerLevel * (ImprovementSavableData.Level - 1);
        }

        [Serializable]
        public class Settings : PerkSettings
        {
            public float CritChancePercent = 50;
            public float PercentPerLevel = 10;
        }
    }
}
