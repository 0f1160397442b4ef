/*
 * Finishes off a parried enemy whose remaining health fraction is at or below a level-scaled
 * threshold. When the parry trigger fires, the perk looks up ICommunicate on the parried object or
 * its parents. It then reads the enemy's health fraction and, if that is low enough, deals damage
 * equal to the enemy's current health, using the player's crit stats.
 */
using System;
using Communicate;
using Models;
using Modifiers;
using UniRx;
using UnityEngine;

namespace Perks
{
    public class KillOnLowHealthParryPerk : Perk<KillOnLowHealthParryPerk.Settings, PerkData>
    {
        public KillOnLowHealthParryPerk(Settings settings, PerkData data) : base(settings, data)
        {
        }
        
        /// <summary>
        /// The threshold is stored as a fraction, so this converts it to a percent for display: 0.2
        /// shows as 20.
        /// </summary>
        public override float DescriptionValue => CalculateValue() * 100f;
        
        public override string Measure => "%";


        
        public override void Apply(PlayerStateBehaviour player)
        {
            base.Apply(player);
            
            player.TriggersCollection.OnParry
                .Subscribe(x => OnParry(x.Target))
                .AddTo(disposable);
        }

        private void OnParry(GameObject gameObject)
        {
            var damagableBehavior = gameObject.GetComponentInParent<ICommunicate>();
            // Parried objects with no ICommunicate in their hierarchy are ignored.
            if (damagableBehavior == null)
            {
                return;
            }
            
            var stats = gameObject.GetComponentInParent<ICommunicate>().GetStats();

            // ValueFraction is compared against a fraction, so with defaults at level 1 the kill
            // triggers at 20% health or less.
            if (stats.Health.ValueFraction <= CalculateValue())
            {
                // The damage amount is the target's whole current health. That is how the perk
                // kills rather than just adding damage.
                var damageData = new DamageData(
                    stats.Health.Value,
                    player.StatsManagerPlayer.CritChance.Value,
                    player.StatsManagerPlayer.CritMultiplier.Value,
                    Color.white, ((Component)player).transform.position,
                    true,
                    damagableBehavior, player, StateReactionType.Default, default(Vector2), true, null,
                    DamageSource.SecondarySkill);
                
                damagableBehavior.DealDamage(damageData);
            }
        }

        private float CalculateValue()
        {
            // With the defaults, level 1 gives 0.2 and level 3 gives 0.2 + 0.1 * 2 = 0.4.
            return ImprovementSettings.StartValue + ImprovementSettings.KillHealthFractionPerLevel *
                (ImprovementSavableData.Level - 1);
        }
        
        [Serializable]
        public class Settings : PerkSettings
        {
            public float KillHealthFractionPerLevel = 0.1f;
            public float StartValue = 0.2f;
        }
    }
}
