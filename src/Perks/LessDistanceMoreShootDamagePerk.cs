/*
 * Increases arrow damage as the shooter gets closer to the target. It subscribes directly to the
 * player's pre-arrow-hit stream. For each hit, it clamps the owner-to-target distance to
 * [MinDistance, MaxDistance] and scales the damage by 1 + CalculateValue() / distance, so shorter
 * distances give larger multipliers.
 */
using System;
using Communicate;
using Models;
using Player;
using UniRx;
using UnityEngine;
using Custom;

namespace Perks
{
    public class LessDistanceMoreShootDamagePerk : Perk<LessDistanceMoreShootDamagePerk.Settings, PerkData>
    {
        public LessDistanceMoreShootDamagePerk(Settings settings, PerkData data) : base(settings, data)
        {
        }
        public override float DescriptionValue => CalculateValue() * 100;
        public override string Measure => Custom.MyMeasure.GetText(MeasureType.Percent);

        
        public override void Apply(PlayerStateBehaviour player)
        {
            base.Apply(player);
            
            player.OnPreArrowHit
                .Subscribe(x =>
                {
                    var targetPosition = x.Target.GameObject.transform.position;
                    var ownerPosition = ((IDamagable)x.Owner).GameObject.transform.position;
                    
                    // Distances beyond MaxDistance are treated as MaxDistance, which gives the
                    // smallest bonus.
                    var distance = Mathf.Clamp(Vector3.Distance(targetPosition, ownerPosition),
                        ImprovementSettings.MinDistance, ImprovementSettings.MaxDistance);
                    
                    // At level 2 with the defaults, the value is 1.2. At distance 4 that gives 1 +
                    // 1.2 / 4 = 1.3.
                    var modifier = 1 + CalculateValue() / distance;
                    
                    x.Value *= modifier;
                })
                .AddTo(disposable);
        }

        private float CalculateValue()
        {
            // This value is both the damage numerator and, times 100, the percent shown in the
            // description.
            return ImprovementSettings.DamageModifierPerUnit + ImprovementSettings.DamageModifierPerLevel * (ImprovementSavableData.Level - 1);
        }

        [Serializable]
        public class Settings : PerkSettings
        {
            public float MinDistance;
            public float MaxDistance = 5;
            public float DamageModifierPerUnit = 0.1f;
            public float DamageModifierPerLevel = 1.1f;
        }
    }
}
