/*
 * Tracks weapon level-ups per weapon type and unlocks or completes outputs configured for the
 * current player class. Apply picks the settings whose PlayerType equals the player's exact type
 * and whose output is not yet complete. It then watches both the primary and secondary weapon
 * slots for a matching weapon and its level-up events. Each level-up updates a per-type counter in
 * the resetable data and compares it to that setting's thresholds, while GetValueFor returns zero.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Achievements;
using Custom;
using UniRx;
using UnityEngine;

[System.Serializable]
public class UpgradeWeaponAchievement : Achievement<UpgradeWeaponAchievement.Settings,
    UpgradeWeaponAchievement.ResetableData, UpgradeWeaponAchievement.PermanentData>
{
    public UpgradeWeaponAchievement(UpgradeWeaponAchievement.Settings improvementSettings,
        UpgradeWeaponAchievement.ResetableData resetableData,
        UpgradeWeaponAchievement.PermanentData improvementPermanentData) : base(improvementSettings, resetableData,
        improvementPermanentData)
    {
    }

    /// <summary>
    /// One output per configured setting, in list order.
    /// </summary>
    public override AchievementOutput[] AchievementOutputs =>
        ImprovementSettings.Settingses.Select(x => x.Output).ToArray();

    public override int GetValueFor(AchievementOutput output)
    {
        return 0;
    }

    private Settings.Setting[] GetSettings(System.Type playerType)
    {
        // Matching uses exact type equality, so a subclass of PlayerType does not pick up the
        // setting.
        return ImprovementSettings.Settingses.Where(x => x.PlayerType.Type == playerType && !IsCompleted(x.Output.Id))
            .ToArray();
    }

    public override void Apply(PlayerStateBehaviour player)
    {
        base.Apply(player);
        if (AchievementOutputs.All(x => IsCompleted(x.Id)))
            return;
        var settings = GetSettings(player.GetType());
        for (int i = 0; i < settings.Length; i++)
        {
            var setting = settings[i];
            // When a new matching weapon appears in the slot, SelectManyLatest drops the previous
            // weapon's level-up stream and follows the new one. A non-matching weapon is filtered
            // out first, so it does not replace the weapon being followed.
            player.Inventory.PrimaryWeaponView.Where(equipment => equipment != null && setting.WeaponType.Type == equipment.GetType()).SelectManyLatest(equipment =>
                equipment.OnLevelUp.SelectTo(equipment)).Subscribe(equipment =>
            {
                // The first level-up seen for a type seeds the counter with the weapon's Level at
                // that moment, for example 2. Later level-ups add one each, giving 3 and then 4.
                if (ImprovementSavableData.WeaponUpgradeData.ContainsKey(equipment.GetType()))
                {
                    ImprovementSavableData.WeaponUpgradeData[equipment.GetType()]++;
                }
                else
                {
                    ImprovementSavableData.WeaponUpgradeData.Add(equipment.GetType(), equipment.Level);
                }

                // The check uses equality, so Unlock fires only on the level-up where the counter
                // equals UnlockCount exactly. A first seed already above UnlockCount never
                // triggers it.
                if (ImprovementSavableData.WeaponUpgradeData[equipment.GetType()] == setting.UnlockCount)
                {
                    Unlock(setting.Output);
                }

                // Completion also needs an exact match with the output's CurrentMaxValue at the
                // moment of a level-up.
                if (ImprovementSavableData.WeaponUpgradeData[equipment.GetType()] == setting.Output.CurrentMaxValue)
                {
                    Complete(setting.Output);
                }
            }).AddTo(disposable);
            // The secondary slot gets the same handling. Both slots write to the same per-type
            // entry, so the same weapon type in both slots advances one shared counter.
            player.Inventory.SecondaryWeaponView.Where(equipment => equipment != null && setting.WeaponType.Type == equipment.GetType()).SelectManyLatest(equipment =>
                equipment.OnLevelUp.SelectTo(equipment)).Subscribe(equipment =>
            {
                if (ImprovementSavableData.WeaponUpgradeData.ContainsKey(equipment.GetType()))
                {
                    ImprovementSavableData.WeaponUpgradeData[equipment.GetType()]++;
                }
                else
                {
                    ImprovementSavableData.WeaponUpgradeData.Add(equipment.GetType(), equipment.Level);
                }

                if (ImprovementSavableData.WeaponUpgradeData[equipment.GetType()] == setting.UnlockCount)
                {
                    Unlock(setting.Output);
                }

                if (ImprovementSavableData.WeaponUpgradeData[equipment.GetType()] == setting.Output.CurrentMaxValue)
                {
                    Complete(setting.Output);
                }
            }).AddTo(disposable);
        }
    }

    [System.Serializable]
    public class Settings : AchievementSettings
    {
        public List<Setting> Settingses = new();

        [System.Serializable]
        public class Setting
        {
            public int UnlockCount;

            [TypeReferences.Inherits(typeof(PlayerStateBehaviour))]
            public TypeReferences.TypeReference PlayerType;

            [TypeReferences.Inherits(typeof(PlayerEquipmentView))]
            public TypeReferences.TypeReference WeaponType;

            [Header("Is for run не используется")]
            public AchievementOutput Output;
        }
    }

    [System.Serializable]
    public class ResetableData : AchievementResetableData
    {
        /// <summary>
        /// Keyed by each weapon's runtime type and shared by all settings and both weapon slots.
        /// </summary>
        public Dictionary<Type, int> WeaponUpgradeData = new();
    }

    [System.Serializable]
    public class PermanentData : AchievementPermanentData
    {
    }

    [System.Serializable]
    public class InnerData
    {
    }
}
