/*
 * Owns the equipped weapon ultimate: its cooldown, its upgrade list and its trigger slot. The
 * cooldown counts down every frame while the ultimate auto-recharges. Use works only once the
 * cooldown reaches its minimum, then refills it to the maximum. After the inventory first reports
 * it is initialized, a modifier slot is created and each trigger is forwarded to a weapon view's
 * slot. Save and Load round-trip the cooldown and upgrades.
 */
using Communicate;
using Custom.Values;
using System;
using System.Collections.Generic;
using System.Linq;
using UniRx;
using UnityEngine;
using Zenject;

namespace Managers
{
    public class UltimateManager : IDisposable
    {
        public WeaponUltimate WeaponUltimate { get; }

        public List<WeaponUltimate.UltimateUpgradeData> UltimateUpgrades;

        /// <summary>
        /// Level is the sum of the upgrade levels plus one; for example, levels 0, 2 and 1 give 4.
        /// </summary>
        public int Level => UltimateUpgrades.Select(x => x.Level).Sum()
                            + 1;
        public bool IsAvailable => Cooldown != null && Cooldown.IsMinValue;
        public RechargableValue Cooldown;

        public ReactiveProperty<bool> UltimateInProgress = new(false);

        public Modifiers.ModifierSlot Slot { get; set; }

        protected CompositeDisposable disposable = new();

        public Subject<WeaponUltimate> OnUltimateUse = new();

        public UltimateManager(PlayerStateBehaviour player, 
            ScrObj.PlayerStats stats,
            Modifiers.ModifierSlotFactory slotFactory,
            PlayerInventory inventory
            )
        {
            WeaponUltimate = stats.EquipmentData.Ultimate;
            // A new list is built, so replacing entries in LevelUp leaves the ultimate's default
            // list untouched.
            UltimateUpgrades = new(WeaponUltimate.DefaultDatas);
            WeaponUltimate.Init(player, this);
            Cooldown = new(WeaponUltimate.Cooldown, 0, player.IsChangingMaxUltimateCooldownAllowed, player.IsChangingUltimateCooldownAllowed,
                player.IsModifiersChangingAllowed);

            Observable.EveryUpdate()
                .Where(_ => WeaponUltimate != null && WeaponUltimate.AutoRecharge)
                .Where(_ => Cooldown.Value > 0)
                .Subscribe(_ => Cooldown.ChangeAt(-Time.deltaTime))
                .AddTo(disposable);

            // Only the first init event is used. SelectManyLatest then switches to the new slot's
            // trigger stream.
            inventory.OnInited.First()
                .SelectManyLatest(_ =>
            {
                Slot = slotFactory.Create(stats.EquipmentData.UltimateTrigger, player.TriggersCollection);
                return Slot.OnTriggered;
            })
            .Subscribe(x => { (stats.EquipmentData.IsObserveSecondHand ? player.Inventory.SecondaryWeaponView : player.Inventory.PrimaryWeaponView).Value.Slot.Apply(x); })
            .AddTo(disposable);
        }

        public void Reset()
        {
            WeaponUltimate.Dispose();
        }

        public void LevelUp(List<WeaponUltimate.UltimateUpgradeData> upgradeDatas)
        {
            foreach (var upgradeData in upgradeDatas)
            {
                // Entries are replaced by matching Id. An unknown Id gives index -1, and the
                // indexer then throws.
                int index = UltimateUpgrades.Select(x => x.Id).ToList().IndexOf(upgradeData.Id);
                UltimateUpgrades[index] = upgradeData;
            }
            // The maximum is refreshed from WeaponUltimate.Cooldown after the upgrade list
            // changes.
            Cooldown.MaxValue.ObservableValue.Value = WeaponUltimate.Cooldown;
        }

        public void Use()
        {
            if (!IsAvailable)
                return;
            OnUltimateUse.OnNext(WeaponUltimate);
            // Using the ultimate sets the cooldown to its maximum, so it must count down before
            // the next use.
            Cooldown.ChangeTo(Cooldown.MaxValue.Value);
        }

        public Ultimate.UltimateManagerData Save()
        {
            return new(Cooldown.Value, UltimateUpgrades);
        }

        public void Load(Ultimate.UltimateManagerData data)
        {
            Cooldown.ChangeTo(data.CoolDown);
            // The saved list is assigned directly rather than copied into the existing one.
            UltimateUpgrades = data.UpgradeDatas;
            Cooldown.MaxValue.ObservableValue.Value = WeaponUltimate.Cooldown;
        }

        public void Dispose()
        {
            disposable?.Dispose();
            WeaponUltimate.Dispose();
        }

    }
}
