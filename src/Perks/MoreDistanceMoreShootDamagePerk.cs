/*
 * Increases arrow damage as the distance between shooter and target grows. It listens to the
 * player's pre-arrow-hit stream, clamps the owner-to-target distance to [MinDistance,
 * MaxDistance], and multiplies the hit's damage by 1 + CalculateValue() * distance. Its default
 * settings are smaller than those of the other distance perks.
 */
using System;
using Communicate;
using Custom;
using Models;
using UniRx;
using UnityEngine;

namespace Perks
{
    public class MoreDistanceMoreShootDamagePerk : Perk<MoreDistanceMoreShootDamagePerk.Settings, PerkData>
    {
        public override float DescriptionValue => CalculateValue() * 100f;
        public override string Measure => MyMeasure.GetText(MeasureType.Percent);
        
        public MoreDistanceMoreShootDamagePerk(Settings settings, PerkData data) : base(settings, data)
        {
        }

        public override void Apply(PlayerStateBehaviour player)
        {
            base.Apply(player);
            
            player.OnPreArrowHit
                .Subscribe(x =>
                {
                    var targetPosition = x.Target.GameObject.transform.position;
                    var ownerPosition = ((IDamagable)x.Owner).GameObject.transform.position;
                    
                    // Targets beyond MaxDistance get the same bonus as targets exactly at
                    // MaxDistance.
                    var distance = Mathf.Clamp(Vector3.Distance(targetPosition, ownerPosition),
                        ImprovementSettings.MinDistance, ImprovementSettings.MaxDistance);
                    
                    // At level 1 with the defaults (0.05), a distance of 4 gives 1.2 and the
                    // clamped distance of 5 gives 1.25.
                    var modifier = 1 + CalculateValue() * distance;
                    
                    x.Value *= modifier;
                })
                .AddTo(disposable);
        }

        private float CalculateValue()
        {
            // With the defaults, level 3 gives 0.05 + 0.03 * 2 = 0.11.
            return ImprovementSettings.DamageModifierPerUnit + ImprovementSettings.DamageModifierPerLevel * (ImprovementSavableData.Level - 1);
        }

        [Serializable]
        public class Settings : PerkSettings
        {
            public float MinDistance;
            public float MaxDistance = 5;
            public float DamageModifierPerUnit = 0.05f;
            public float DamageModifierPerLevel = 0.03f;
        }
    }
}
