/*
 * Increases alternate-shot projectile damage as the distance to the target grows. Each alternate
 * shot's pre-hit stream is followed until the projectile is disposed. On each hit, the
 * owner-to-target distance is clamped to [MinDistance, MaxDistance], and the damage is multiplied
 * by 1 + CalculateValue() * distance.
 */
using System;
using Communicate;
using UniRx;
using UnityEngine;
using Models;
using Custom;

namespace Perks
{
    public class MoreDistanceMoreAltShootDamagePerk : Perk<MoreDistanceMoreAltShootDamagePerk.Settings, PerkData>
    {
        public override float DescriptionValue => CalculateValue() * 100f;
        public override string Measure => MyMeasure.GetText(MeasureType.Percent);
        
        public MoreDistanceMoreAltShootDamagePerk(Settings settings, PerkData data) : base(settings, data)
        {
        }

        
        public override void Apply(PlayerStateBehaviour player)
        {
            base.Apply(player);
            
            player.OnAltShoot
                .SelectMany(x => x.OnPreHit.TakeUntil(x.OnDispose))
                .Subscribe(x =>
                {
                    var targetPosition = x.Target.GameObject.transform.position;
                    var ownerPosition = ((IDamagable)x.Owner).GameObject.transform.position;
                    
                    // Clamping caps the bonus at MaxDistance. Any target farther away than that is
                    // treated as exactly MaxDistance.
                    var distance = Mathf.Clamp(Vector3.Distance(targetPosition, ownerPosition),
                        ImprovementSettings.MinDistance, ImprovementSettings.MaxDistance);
                    
                    // The bonus grows linearly with distance. At level 1 with the defaults (0.1),
                    // a distance of 5 gives 1.5 and a distance of 2 gives 1.2.
                    var modifier = 1 + CalculateValue() * distance;
                    
                    x.Value *= modifier;
                })
                .AddTo(disposable);
        }

        private float CalculateValue()
        {
            // With the defaults, level 1 gives 0.1 and level 2 gives 1.2, which is shown as 120 in
            // the description.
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
