/*
 * After a parry, boosts the player's next melee attack for a limited time. A parry arms a flag and
 * marks the perk as working. The flag is cleared either when Duration seconds pass after the
 * latest parry or when a melee attack happens, whichever comes first. While armed, pre-melee
 * damage is multiplied. Both state changes are reported through OnAnyChange.
 */
using System;
using Models;
using UniRx;
using UnityEngine;

namespace Perks
{
    public class NextAttackAfterParryPerk : Perk<NextAttackAfterParryPerk.Settings, PerkData>
    {
        /// <summary>
        /// This flag is read by OnPreprocessDamage and written by the parry and reset
        /// subscriptions.
        /// </summary>
        private bool buffDamage;
        
        public override float DescriptionValue => CalculateValue() * 100f;
        
        public override string Measure => "%";

        
        public NextAttackAfterParryPerk(Settings settings, PerkData data) : base(settings, data)
        {
        }
        
        
        public override void Apply(PlayerStateBehaviour player)
        {
            base.Apply(player);

            var parry = player.TriggersCollection.OnParry;
            
            parry
                .Subscribe(_ =>
                {
                    isWorking = true;
                    OnAnyChange.OnNext(this);
                    buffDamage = true;
                })
                .AddTo(disposable);

            Observable.Merge(
                    parry.SelectManyLatest(_ => Observable.Timer(TimeSpan.FromSeconds(ImprovementSettings.Duration)).SelectTo(Unit.Default)),
                    player.OnMeleeAttack.SelectTo(Unit.Default))
                .Subscribe(_ =>
                {
                    isWorking = false;
                    OnAnyChange.OnNext(this);
                    buffDamage = false;
                })
                .AddTo(disposable);

            
            player.OnPreMeleeAttack
                .Subscribe(OnPreprocessDamage)
                .AddTo(disposable);
        }

        private float CalculateValue()
        {
            return ImprovementSettings.Percent + ImprovementSettings.PercentPerLevel * (ImprovementSavableData.Level - 1);
        }

        private void OnPreprocessDamage(DamageData damageData)
        {
            if (!buffDamage)
            {
                return;
            }
            
            // At level 3 with the defaults, the bonus is 0.1 + 0.03 * 2 = 0.16, so damage is
            // multiplied by 1.16 and the description shows 16.
            damageData.Value *= (1f + CalculateValue());
        }

        [Serializable]
        public class Settings : PerkSettings
        {
            public float Percent = 0.1f;
            public float PercentPerLevel = 0.03f;
            public float Duration = 5f;
        }
    }
}
