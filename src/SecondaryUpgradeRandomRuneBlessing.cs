/*
 * Upgrades the secondary weapon's rune slot at random, Count times. The candidates are the slot's
 * extensions and its main effect key. Each draw is independent: drawing the main key upgrades the
 * slot, and drawing an extension adds it again.
 */
using Architecture;
using Blessings;
using Modifiers;
using System;

public class SecondaryUpgradeRandomRuneBlessing : Blessing<SecondaryUpgradeRandomRuneBlessing.Settings,
    SecondaryUpgradeRandomRuneBlessing.Data>
{
    public SecondaryUpgradeRandomRuneBlessing(Settings improvementSettings, Data improvementData) : base(improvementSettings, improvementData)
    {

    }

    public override string GetDescription()
    {
        return string.Format(LocalizationManager.GetText(ImprovementSettings.LocalizatonKeyDescription), ImprovementSettings.Count);
    }

    public override void Apply(PlayerStateBehaviour player)
    {
        base.Apply(player);

        ModifierSlot secondaryRune = player.Inventory.SecondaryWeaponView.Value.Slot;

        var types = secondaryRune.Extensions;
        // The effect key is added to the pool so the main rune can be drawn as well.
        types.Add(secondaryRune.EffectKey);

        UpgradeRunes(GetRandomRunes(types.ToArray()), secondaryRune);
    }

    private Type[] GetRandomRunes(Type[] types)
    {
        System.Collections.Generic.List<Type> result = new System.Collections.Generic.List<Type>();

        // Draws allow repeats, so the same type may be drawn twice, and a Count of zero produces
        // no draws. Example: pool {A, Key} and Count 3 could give {A, A, Key}.
        for (int i = 0; i < ImprovementSettings.Count; i++)
        {
            result.Add(types.GetRandomElement());
        }

        return result.ToArray();
    }

    private void UpgradeRunes(Type[] types, ModifierSlot slot)
    {
        types.ForEach(type =>
        {
            // Matching the main effect upgrades the slot, and any other drawn type goes through
            // AddExtension.
            if (slot.EffectKey == type)
            {
                slot.Upgrade();
            }
            else
            {
                slot.AddExtension(type);
            }
        });
    }

    [Serializable]
    public class Settings : BlessingSettings
    {
        public int Count;
    }

    [Serializable]
    public class Data : BlessingData
    {
        
    }
}
