/*
 * Adds every extension type of the primary weapon's rune slot to that slot once more when applied,
 * leaving the main effect untouched.
 */
using System;
using Architecture;
using Blessings;
using Modifiers;

public class UpgradePriamoryAllMinorRunesBlessing : Blessing<UpgradePriamoryAllMinorRunesBlessing.Settings,
    UpgradePriamoryAllMinorRunesBlessing.Data>
{
    public UpgradePriamoryAllMinorRunesBlessing(Settings improvementSettings, Data improvementData) : base(improvementSettings, improvementData)
    {
    }

    public override string GetDescription()
    {
        // The localized text is used as a format string with no arguments.
        return string.Format(LocalizationManager.GetText(ImprovementSettings.LocalizatonKeyDescription));
    }

    public override void Apply(PlayerStateBehaviour player)
    {
        base.Apply(player);
        
        ModifierSlot primaryRune = player.Inventory.PrimaryWeaponView.Value.Slot;
        // ToArray takes a snapshot first, so the loop walks the original extensions and never sees
        // the types it adds.
        UpgradeRunes(primaryRune.Extensions.ToArray(), primaryRune);
    }

    private void UpgradeRunes(Type[] types, ModifierSlot slot)
    {
        types.ForEach(type =>
        {
            slot.AddExtension(type);
        });
    }

    [Serializable]
    public class Settings : BlessingSettings
    {

    }

    [Serializable]
    public class Data : BlessingData
    {

    }
}
