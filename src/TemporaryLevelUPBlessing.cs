/*
 * A blessing that, while applied, answers each level-up of the equipped primary or secondary
 * weapon by recording that weapon and granting one extra level. Every frame it checks whether any
 * recorded boost is older than the configured duration in minutes, and if so levels the matching
 * weapon back down. Records sit in the savable data list with Unix-second start times. All
 * subscriptions are tied to the inherited disposable.
 */
using Architecture;
using Blessings;
using System;
using System.Collections.Generic;
using UniRx;
using UnityEngine;

public class TemporaryLevelUPBlessing : Blessing<TemporaryLevelUPBlessing.Settings,
    TemporaryLevelUPBlessing.Data>
{
    /// <summary>
    /// Expired entries are gathered here during the per-frame scan and removed afterwards, because
    /// removing from WeaponData while enumerating it would throw.
    /// </summary>
    private List<TemporaryWeaponUpgradeData> datasToRemove = new List<TemporaryWeaponUpgradeData>();

    [Serializable]
    public class TemporaryWeaponUpgradeData
    {
        public Models.Memento.EquipmentData EquipmentData { get; private set; }
        public long StartTime { get; private set; }

        public TemporaryWeaponUpgradeData(Models.Memento.EquipmentData equipmentData)
        {
            EquipmentData = equipmentData;
            // The start time is in whole Unix seconds and is compared against Duration, in
            // minutes, by the per-frame check.
            StartTime = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
        }
    }

    public TemporaryLevelUPBlessing(Settings improvementSettings, Data improvementData) : base(improvementSettings, improvementData)
    {
    }

    public override string GetDescription()
    {
        return string.Format(LocalizationManager.GetText(ImprovementSettings.LocalizatonKeyDescription), ImprovementSettings.Duration);
    }

    public override void Apply(PlayerStateBehaviour player)
    {
        player.Inventory.PrimaryWeaponView.Value.OnLevelUp.Subscribe(_ =>
        {
            ImprovementSavableData.WeaponData.Add(new TemporaryWeaponUpgradeData(player.Inventory.PrimaryWeaponView.Value.EquipmentData));
            player.Inventory.PrimaryWeaponView.Value.LevelUp(false);
        }).AddTo(disposable);

        player.Inventory.SecondaryWeaponView.Value.OnLevelUp.Subscribe(_ =>
        {
            ImprovementSavableData.WeaponData.Add(new TemporaryWeaponUpgradeData(player.Inventory.SecondaryWeaponView.Value.EquipmentData));
            player.Inventory.SecondaryWeaponView.Value.LevelUp(false);
        }).AddTo(disposable);

        Observable.EveryUpdate().Subscribe(_ =>
        {
            foreach (var data in ImprovementSavableData.WeaponData)
            {
                // Example: a Duration of 1.5 gives 90 seconds, so an entry expires on the first
                // frame where 91 or more seconds have passed.
                if (DateTimeOffset.UtcNow.ToUnixTimeSeconds() - data.StartTime > ImprovementSettings.Duration * 60)
                {
                    datasToRemove.Add(data);
                    
                    // Matching is by equipment Id. If neither equipped weapon matches, the entry
                    // is still removed but nothing is levelled down.
                    if (player.Inventory.PrimaryWeaponView.Value.EquipmentData.Id == data.EquipmentData.Id)
                    {
                        player.Inventory.PrimaryWeaponView.Value.LevelDown();
                    }
                    else if (player.Inventory.SecondaryWeaponView.Value.EquipmentData.Id == data.EquipmentData.Id)
                    {
                        player.Inventory.SecondaryWeaponView.Value.LevelDown();
                    }
                }
            }

            if (datasToRemove.Count > 0)
            {
               datasToRemove.ForEach(x => ImprovementSavableData.WeaponData.Remove(x));
               datasToRemove.Clear();
            }
        }).AddTo(disposable);
    }

    [Serializable]
    public class Settings : BlessingSettings
    {
        /// <summary>
        /// The boost lifetime in minutes, also formatted into the description.
        /// </summary>
        public float Duration;
    }

    [Serializable]
    public class Data: BlessingData
    {
        public List<TemporaryWeaponUpgradeData> WeaponData = new List<TemporaryWeaponUpgradeData>();
    }
}
