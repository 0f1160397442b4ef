/*
 * Tracks how many distinct rune extensions plus the effect key are fitted to a particular weapon,
 * per player type. Apply keeps only the settings whose PlayerType exactly matches the player's
 * runtime type and whose output is not yet completed. For each of them it watches both the primary
 * and the secondary weapon view. Each change of the slot's effect on a matching weapon rebuilds
 * the rune list and compares its size with the unlock and completion thresholds. The subscriptions
 * are added to the shared disposable.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TypeReferences;
using UniRx;
using UnityEngine;

public class AttachRunesAchievement : Achievements.Achievement<AttachRunesAchievement.Settings, AttachRunesAchievement.ResetableData, AttachRunesAchievement.PermanentData>
{
    public AttachRunesAchievement(Settings improvementSettings, ResetableData resetableData, PermanentData improvementPermanentData) : base(improvementSettings, resetableData, improvementPermanentData)
    {
    }

    public override Achievements.AchievementOutput[] AchievementOutputs
    {
        get
        {
            // Gives one output per configured setting, in list order; Apply uses this list to
            // return early when every output is completed.
            return ImprovementSettings.Settingses.Select(x => x.Output).ToArray();
        }
    }

    public override int GetValueFor(Achievements.AchievementOutput output)
    {
        // No progress value is kept for this achievement, so every output reports 0.
        return 0;   
    }

    [Serializable]
    public class Settings : Achievements.AchievementSettings
    {
        public List<Setting> Settingses = new List<Setting>();

        [Serializable]
        public class Setting
        {
            /// <summary>
            /// Minimum list size (distinct extensions plus the effect key) at which Unlock is
            /// called for this setting's output.
            /// </summary>
            public int UnlockCount;
            [Inherits(typeof(PlayerStateBehaviour))] public TypeReference PlayerType;
            [Inherits(typeof(PlayerEquipmentView))] public TypeReference WeaponType;
            public Achievements.AchievementOutput Output;
        }
    }

    [Serializable]
    public class ResetableData : Achievements.AchievementResetableData
    {
    }

    [Serializable]
    public class PermanentData : Achievements.AchievementPermanentData
    {
    }

    private Settings.Setting[] GetSettings(Type playerType)
    {
        // Uses exact Type equality, so a subclass of PlayerType does not match. Completion is
        // checked only when this runs, so an output completed later keeps its subscriptions until
        // disposal.
        var result = ImprovementSettings.Settingses.Where(x => x.PlayerType.Type == playerType && IsCompleted(x.Output.Id)==false).ToArray();

        return result;
    }

    public override void Apply(PlayerStateBehaviour player)
    {
        base.Apply(player);

        // Returns before subscribing anything once every output is done.
        if (AchievementOutputs.All(x=>IsCompleted(x.Id)))
        {
            return;
        }

        foreach (var setting in GetSettings(player.GetType()))
        {
            // DistinctUntilChanged drops repeats of the same view, and nulls and other weapon
            // types are filtered out. The two SelectManyLatest stages follow Inventory.OnInited
            // and then Slot.EffectChanged, so later stages work on the equipment view. Unlock
            // fires at a count of UnlockCount or more, but Complete needs exactly CurrentMaxValue:
            // with a max of 4, a count of 5 unlocks but does not complete.
            player.Inventory
                .PrimaryWeaponView
                .DistinctUntilChanged()
                .Where(equipment => equipment != null && setting.WeaponType == equipment.GetType())
                .SelectManyLatest(x => player.Inventory.OnInited.SelectTo(x))
                .SelectManyLatest(x => x.Slot.EffectChanged.SelectTo(x))
                .Select(equipment =>
                {
                    var result = equipment.Slot.Extensions.Distinct().ToList();
                    // The effect key is appended after Distinct, so it always adds one. For
                    // example, extensions [A, A, B] with key K give [A, B, K], a count of 3.
                    result.Add(equipment.Slot.EffectKey);

                    return result;
                }).Where(x => x.Count >= setting.UnlockCount).Do(list =>
                {
                    Unlock(setting.Output);
                }).Where(list => list.Count == setting.Output.CurrentMaxValue).Subscribe(equipment =>
                {
                    Complete(setting.Output);
                }).AddTo(disposable);
            
            // Same pipeline as the primary weapon, so a matching weapon in either slot can advance
            // the output.
            player.Inventory
                .SecondaryWeaponView
                .DistinctUntilChanged()
                .Where(equipment => equipment != null && setting.WeaponType == equipment.GetType())
                .SelectManyLatest(x => player.Inventory.OnInited.SelectTo(x))
                .SelectManyLatest(x => x.Slot.EffectChanged.SelectTo(x))
                .Select(equipment =>
                {
                    var result = equipment.Slot.Extensions.Distinct().ToList();
                    result.Add(equipment.Slot.EffectKey);

                    return result;
                }).Where(x => x.Count >= setting.UnlockCount).Do(list =>
                {
                    Unlock(setting.Output);
                }).Where(list => list.Count == setting.Output.CurrentMaxValue).Subscribe(equipment =>
                {
                    Complete(setting.Output);
                }).AddTo(disposable);
        }
       
    }
    [Serializable]
    public class InnerData
    {
    }
}
