/*
 * Upgrades the rune slot of one weapon, primary or secondary, chosen at random, by the configured
 * number of levels when applied.
 */
using System;
using Architecture;
using Blessings;
using Modifiers;
using UnityEngine;

public class UpgradeRandomMainRuneBlessing : Blessing<UpgradeRandomMainRuneBlessing.Settings,
    UpgradeRandomMainRuneBlessing.Data>
{
    public UpgradeRandomMainRuneBlessing(Settings improvementSettings, Data improvementData) : base(improvementSettings, improvementData)
    {
    }

    public override string GetDescription()
    {
        return string.Format(LocalizationManager.GetText(ImprovementSettings.LocalizatonKeyDescription), ImprovementSettings.LevelCount);
    }

    public override void Apply(PlayerStateBehaviour player)
    {
        base.Apply(player);

        ModifierSlot secondaryRune = player.Inventory.SecondaryWeaponView.Value.Slot;
        ModifierSlot primaryRune = player.Inventory.PrimaryWeaponView.Value.Slot;

        // Range(1, 101) returns 1 to 100 inclusive, so 51 to 100 picks the primary slot and 1 to
        // 50 the secondary slot, an even split. Example: with LevelCount 2, the chosen slot gets
        // two Upgrade calls.
        if (UnityEngine.Random.Range(1, 101) > 50)
        {
            for (int i = 0; i < ImprovementSettings.LevelCount; i++)
            {
                primaryRune.Upgrade();
            }
        }
        else
        {
            for (int i = 0; i < ImprovementSettings.LevelCount; i++)
            {
                secondaryRune.Upgrade();
            }
        }
    }

    [Serializable]
    public class Settings : BlessingSettings
    {
        public int LevelCount;
    }

    [Serializable]
    public class Data : BlessingData
    {

    }
}
