/*
 * Adds a crit chance bonus to the player's stats while a tracked weapon charge is full, and
 * removes it when a charge drops to zero. Apply collects charge properties from three places: the
 * primary weapon when it is a bow, the WeaponView and the BowView. It registers one Sum modifier
 * on CritChance, then merges the max-charge streams to set the modifier and the raw charge streams
 * to zero it. Cancel deletes the modifier and empties the lists that Apply fills.
 */
using Models;
using System;
using System.Collections.Generic;
using System.Linq;
using UniRx;
using UnityEngine;

namespace Perks
{
    public class ChargeWeaponCritChancePerk : Perk<ChargeWeaponCritChancePerk.Settings, PerkData>
    {
        [System.Serializable]
        public class Settings : PerkSettings
        {
            public float CritChance = 50f;
            public float CritChancePerLevel = 10f;
        }

        /// <summary>
        /// Created once in the constructor and reused across Apply and Cancel. Its Value is the
        /// bonus this perk adds to CritChance, and the zero-charge subscription sets it to 0.
        /// </summary>
        private ModifiableValueData critChanceModifier;
        /// <summary>
        /// Every tracked charge property, merged later to detect a charge falling back to zero.
        /// </summary>
        private readonly List<ReadOnlyReactiveProperty<float>> rechargableValues = new();
        /// <summary>
        /// Filtered charge streams that emit only while their charge is at maximum.
        /// </summary>
        private readonly List<IObservable<float>> streams = new();

        public override float DescriptionValue
        {
            get => CalculateValue();
        }

        public override string Measure
        {
            get => "%";
        }

        public ChargeWeaponCritChancePerk(Settings improvementSettings, PerkData improvementData) : base(improvementSettings,
            improvementData)
        {
            critChanceModifier = new ModifiableValueData(GetType(), ModifiableValueData.ModifierType.Sum);
        }

        public override void Apply(PlayerStateBehaviour player)
        {
            base.Apply(player);

            PlayerEquipmentView weaponView = player.Inventory.PrimaryWeaponView.Value;

            // When the primary slot holds a bow, its charge is tracked here in addition to the
            // views checked below.
            if (weaponView is BowWeaponView bowWeaponView)
            {
                ReadOnlyReactiveProperty<float> bowCharge = bowWeaponView.AttackCharge.ObservableValue;
                rechargableValues.Add(bowCharge);

                IObservable<float> bowStream = bowCharge.Where(x => bowWeaponView.AttackCharge.IsMaxValue);
                streams.Add(bowStream);
            }

            if (player.WeaponView != null)
            {
                ReadOnlyReactiveProperty<float> weaponCharge = player.WeaponView.AttackCharge.ObservableValue;
                rechargableValues.Add(weaponCharge);

                IObservable<float> weaponStream = player.WeaponView.AttackCharge.ObservableValue.Where(x => player.WeaponView.AttackCharge.IsMaxValue);
                streams.Add(weaponStream);
            }

            if (player.BowView != null)
            {
                ReadOnlyReactiveProperty<float> bowCharge = player.BowView.AttackCharge.ObservableValue;
                rechargableValues.Add(bowCharge);

                IObservable<float> bowStream = player.BowView.AttackCharge.ObservableValue.Where(x => player.BowView.AttackCharge.IsMaxValue);
                streams.Add(bowStream);
            }

            // The modifier is registered before the subscriptions, so each later change to its
            // Value reaches the CritChance stat.
            player.StatsManagerPlayer.CritChance.AddModifier(data: critChanceModifier);

            // A charge update at maximum sets the full bonus; with defaults at level 2 that is 50
            // + 10 = 60.
            Observable.Merge(streams)
                .Subscribe(_ => critChanceModifier.Value = CalculateValue())
                .AddTo(disposable);

            Observable.Merge(rechargableValues)
                .Where(x => Mathf.Abs(x) < Mathf.Epsilon)
                .Subscribe(_ => critChanceModifier.Value = 0)
                .AddTo(disposable);
        }

        public override void Cancel()
        {
            base.Cancel();
            player.StatsManagerPlayer.CritChance.DeleteModifier(critChanceModifier);
            // Cleared so a later Apply starts with empty lists instead of merging the previous
            // weapon views' streams again.
            rechargableValues.Clear();
            streams.Clear();
        }

        private float CalculateValue()
        {
            return ImprovementSettings.CritChance +
                   ImprovementSettings.CritChancePerLevel * (ImprovementSavableData.Level - 1);
        }
    }
}
