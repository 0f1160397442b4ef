/*
 * Gives each weapon level-up a chance to trigger one more level-up. Apply subscribes to the
 * OnLevelUp streams of the primary and secondary weapons and adds both subscriptions to the base
 * class's disposable, whose disposal ends them. Chence is a fraction, shown as a percent in the
 * description.
 */
using System;
using Architecture;
using Blessings;
using UniRx;
using UnityEngine;

public class DoubleLevelUpBlessing : Blessing<DoubleLevelUpBlessing.Settings, DoubleLevelUpBlessing.Data>
{
    [Serializable]
    public class Settings : BlessingSettings
    {
        public float Chence;
    }

    [Serializable]
    public class Data : BlessingData
    {
    }

    public DoubleLevelUpBlessing(Settings improvementSettings, Data improvementData) : base(improvementSettings,
        improvementData)

    {
    }

    public override string GetDescription()
    {
        return string.Format(LocalizationManager.GetText(ImprovementSettings.LocalizatonKeyDescription),
            ImprovementSettings.Chence*100);
    }

    public override void Apply(PlayerStateBehaviour player)
    {
        // Subscribes to the weapon held when Apply runs. The handler reads PrimaryWeaponView
        // again, so it levels up whatever weapon is current when it fires.
        player.Inventory.PrimaryWeaponView.Value.OnLevelUp.Subscribe((_) =>
        {
            // Random.Range(0, 100) with ints yields 0 to 99, so a Chence of 0.25 passes on rolls 0
            // to 24, a 25% chance.
            if (UnityEngine.Random.Range(0, 100) < ImprovementSettings.Chence * 100)
            {
                player.Inventory.PrimaryWeaponView.Value.LevelUp(true);
            }
        }).AddTo(disposable);

        // The secondary weapon gets the same independent roll on its own level-ups.
        player.Inventory.SecondaryWeaponView.Value.OnLevelUp.Subscribe((_) =>
        {
            if (UnityEngine.Random.Range(0, 100) < ImprovementSettings.Chence * 100)
            {
                player.Inventory.SecondaryWeaponView.Value.LevelUp(true);
            }
        }).AddTo(disposable);
    }
}
