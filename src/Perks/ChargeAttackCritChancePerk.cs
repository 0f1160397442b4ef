/*
 * Raises melee crit chance while the current dynamic weapon is fully charged. One subscription
 * follows the weapon's charge and sets isWorking, notifying OnAnyChange so listeners see the
 * charge state. A second subscription adds CalculateValue to the CritChance of each pre-melee
 * attack made at full charge.
 */
using UniRx;
using UnityEngine;

namespace Perks
{
    public class ChargeAttackCritChancePerk : Perk<ChargeAttackCritChancePerk.Settings, PerkData>
    {
        [System.Serializable]
        public class Settings : PerkSettings
        {
            public float CritChance = 50f;
            public float CritChancePerLevel = 10f;
        }

        public override float DescriptionValue
        {
            get => CalculateValue();
        }

        public override string Measure
        {
            get => "%";
        }

        public ChargeAttackCritChancePerk(Settings improvementSettings, PerkData improvementData) : base(
            improvementSettings, improvementData)
        {
        }

        public override void Apply(PlayerStateBehaviour player)
        {
            base.Apply(player);

            player.Inventory.DynamicWeaponView
                .Where(x => x != null)
                .SelectManyLatest(x => x.AttackCharge.ObservableValue.Select(_ =>
                    player.Inventory.DynamicWeaponView.Value.AttackCharge.IsMaxValue))
                .Subscribe(x =>
                {
                    isWorking = x;
                    OnAnyChange.OnNext(this);
                })
                .AddTo(disposable);

            player.OnPreMeleeAttack
                .Where(_ => player.Inventory.DynamicWeaponView.Value.AttackCharge.IsMaxValue)
                .Subscribe(x => { x.CritChance += CalculateValue(); })
                .AddTo(disposable);
        }

        private float CalculateValue()
        {
            // With defaults, level 1 gives 50 and level 3 gives 50 + 10 × 2 = 70.
            return ImprovementSettings.CritChance + ImprovementSettings.CritChancePerLevel * (ImprovementSavableData.Level - 1);
        }
    }
}
