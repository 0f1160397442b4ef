/*
 * Upgrades the rune slots of both the primary and the secondary weapon by the configured number of
 * levels, once per level for each slot.
 */
using System;
using Architecture;
using Blessings;
using Modifiers;

public class UpgradeAllMainRunesBlessing : Blessing<UpgradeAllMainRunesBlessing.Settings,
    UpgradeAllMainRunesBlessing.Data>
{
    public UpgradeAllMainRunesBlessing(Settings improvementSettings, Data improvementData) : base(improvementSettings, improvementData)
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

        // Example: LevelCount 3 calls Upgrade three times on each slot, six calls in all. A
        // LevelCount of 0 or below does nothing.
        for (int i = 0; i < ImprovementSettings.LevelCount; i++)
        {
            secondaryRune.Upgrade();
            primaryRune.Upgrade();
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
