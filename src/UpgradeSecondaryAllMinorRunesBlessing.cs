/*
 * Adds every extension type of the secondary weapon's rune slot to that slot once more when
 * applied. The main effect key is not changed.
 */
using System;
using Architecture;
using Blessings;
using Modifiers;

public class UpgradeSecondaryAllMinorRunesBlessing : Blessing<UpgradeSecondaryAllMinorRunesBlessing.Settings,
    UpgradeSecondaryAllMinorRunesBlessing.Data>
{
    public UpgradeSecondaryAllMinorRunesBlessing(Settings improvementSettings, Data improvementData) : base(improvementSettings, improvementData)
    {
    }

    public override string GetDescription()
    {
        // No format arguments are passed, so the localized text is returned as written.
        return string.Format(LocalizationManager.GetText(ImprovementSettings.LocalizatonKeyDescription));
    }

    public override void Apply(PlayerStateBehaviour player)
    {
        base.Apply(player);
        
        ModifierSlot secondaryRune = player.Inventory.SecondaryWeaponView.Value.Slot;
        // The extensions are copied to an array before the loop, so types added during the loop
        // are not walked again.
        UpgradeRunes(secondaryRune.Extensions.ToArray(), secondaryRune);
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
