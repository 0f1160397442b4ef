/*
 * Reflects damage back onto an attacker when the player parries. On each parry, it builds damage
 * data from the player's stats, aimed along the direction from the parry owner to the target. It
 * then replaces the damage amount with the attacker's own damage stat times a level-scaled factor
 * and deals it to the target's StateBehaviour. The description comes from a localized format
 * string.
 */
using System;
using Architecture;
using Communicate;
using Lean.Localization;
using Models;
using Modifiers;
using Player;
using UniRx;
using UnityEngine;
using Custom;

namespace Perks
{
    public class ParryDamageReturnPerk : Perk<ParryDamageReturnPerk.Settings, PerkData>
    {
        public override float DescriptionValue => CalculateValue() * 100;
        public override string Measure => "%";

        public override string GetDescription()
        {
            // The localized string receives Description, DescriptionValue and Measure as format
            // arguments 0, 1 and 2.
            return string.Format(LocalizationManager.GetText(ImprovementSettings.FullDescriptionKey), Description,
                DescriptionValue, Measure);
        }

        public ParryDamageReturnPerk(Settings improvementSettings, PerkData improvementData) : 
            base(improvementSettings, improvementData)
        {
        }

        
        public override void Apply(PlayerStateBehaviour player)
        {
            base.Apply(player);
            player.TriggersCollection.OnParry
                .Subscribe(data => OnParry(data, player))
                .AddTo(disposable);
        }
        
        private void OnParry(ModifierTriggerData data, PlayerStateBehaviour player)
        {
            var stateBehaviour = data.Target.GetComponent<StateBehaviour>();
            // This is the vector from the parry owner's position to the target's position. It is
            // passed as the hit direction.
            var vectorA = data.Target.transform.position - ((IDamagable) (data.Owner)).GameObject.transform.position;

            var damageData = player.StatsManagerPlayer.GetDamageData(ColorStorage.Effects.White,
                    player.transform.position, true,
                    stateBehaviour, 
                    StateReactionType.NonStopping, vectorA,
                    DamageSource.SecondarySkill);
            
            // This overrides the damage value from the player's stats. At level 1 with the
            // defaults, the attacker takes 100% of its own damage stat. At level 3 it takes 1.2
            // times that.
            damageData.Value = stateBehaviour.StatsManager.Damage.Value * CalculateValue();

            stateBehaviour.DealDamage(damageData);    
        }

        private float CalculateValue()
        {
            // The factor is 1 at level 1 and grows by 0.1 per level. It is shown times 100 as a
            // percent.
            return ImprovementSettings.InputDamagePercent + ImprovementSettings.PercentPerLevel * (ImprovementSavableData.Level - 1);
        }


        [Serializable]
        public class Settings : PerkSettings
        {
            [LeanTranslationName] public string FullDescriptionKey;
            
            public float InputDamagePercent = 1;
            public float PercentPerLevel = 0.1f;
        }
    }
}
