/*
 * Adds bonus crit chance to hits on targets that are still at full health. Apply filters the
 * player's pre-hit stream, keeping only targets that expose ICommunicate and whose current health
 * equals their max health. Each kept hit gets CalculateValue added to its crit chance, and the
 * subscription lives in the shared disposable.
 */
using System;
using Communicate;
using Models;
using UniRx;
using UnityEngine;

namespace Perks
{
    public class FirstHitPerk : Perk<FirstHitPerk.Settings, PerkData>
    {
        private bool inCooldown;
        
        public FirstHitPerk(Settings settings, PerkData data) : base(settings, data)
        {
        }
        
        public override float DescriptionValue => CalculateValue();
        
        public override string Measure => "%";

        
        public override void Apply(PlayerStateBehaviour player)
        {
            player.OnPreHit
                .Where(x =>
                {
                    // Targets without an ICommunicate component are filtered out, so the bonus
                    // never applies to them.
                    var communicate = x.Target.GameObject.GetComponent<ICommunicate>();
                    if (communicate == null)
                    {
                        return false;
                    }

                    var health = communicate.GetStats().Health;
                    
                    // The float comparison uses Mathf.Epsilon as its tolerance, so the hit counts
                    // as a first hit only while current health still equals max health.
                    return Math.Abs(health.MaxValue.Value - health.Value) < Mathf.Epsilon;
                })
                .Subscribe(x =>  x.CritChance += CalculateValue())
                .AddTo(disposable);
        }

        /// <summary>
        /// The result is in percent units, not a fraction. With the defaults, level 1 gives 10 and
        /// level 3 gives 10 + 5 * 2 = 20.
        /// </summary>
        private float CalculateValue()
        {
            return ImprovementSettings.CritChance + ImprovementSettings.CritChancePerLevel * (ImprovementSavableData.Level - 1);
        }
        
        [Serializable]
        public class Settings : PerkSettings
        {
            public float CritChance = 10;
            public float CritChancePerLevel = 5;
        }
    }
}
