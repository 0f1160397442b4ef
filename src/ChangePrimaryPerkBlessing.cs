/*
 * Swaps the perk on the player's primary weapon for a randomly chosen one of a different type.
 * SetPlayer must run first: it records the current perk and builds the replacement through
 * PerkFactory. That lets the name, icon and both descriptions be shown before Apply. Apply removes
 * the old perk from the PerkManager, puts the new one on the weapon and registers it.
 */
using System;
using System.Linq;
using Blessings;
using Factories;
using Perks;
using UnityEngine;

public class ChangePrimaryPerkBlessing : Blessing<ChangePrimaryPerkBlessing.Settings,
    ChangePrimaryPerkBlessing.Data>
{
    [Serializable]
    public class Settings : BlessingSettings
    {
    }

    [Serializable]
    public class Data : BlessingData
    {
    }

    private PerkFactory perkFactory;

    private IPerk currentPerk;
    private IPerk newPerk;

    public ChangePrimaryPerkBlessing(Settings improvementSettings, Data improvementData, PerkFactory perkFactory) :
        base(improvementSettings,
            improvementData)
    {
        this.perkFactory = perkFactory;
    }

    public override string GetBlessingName()
    {
        return player.Inventory.PrimaryWeaponView.Value.Equipment.Name;
    }

    public override Sprite GetIcon()
    {
        return player.Inventory.PrimaryWeaponView.Value.UISprite;
    }

    public override string GetDescription()
    {
        return currentPerk.GetDescription();
    }

    public string GetNewPerkDescription()
    {
        return newPerk.GetDescription();
    }

    public override void SetPlayer(PlayerStateBehaviour player)
    {
        base.SetPlayer(player);

        currentPerk = player.Inventory.PrimaryWeaponView.Value.Perk;

        // Candidates of the current perk's type are filtered out, so the replacement always has a
        // different type. GetRandomElement picks among the remaining ones.
        var neededPerk = player.Inventory.PrimaryWeaponView.Value.Equipment.PossiblePerks.Where(x =>
            x.Type != currentPerk.GetType()).ToArray().GetRandomElement();

        // The new perk carries over the current perk's EquipmentId and Level.
        newPerk = this.perkFactory.Create(neededPerk, currentPerk.SavableData.EquipmentId,
            currentPerk.SavableData.Level, null);
    }

    public override void Apply(PlayerStateBehaviour player)
    {
        base.Apply(player);

        if (newPerk != null)
        {
            // The id is read from the perk on the weapon at apply time. The old perk leaves the
            // manager before the new one is set on the weapon and added.
            player.PerkManager.Remove(player.Inventory.PrimaryWeaponView.Value.Perk.SavableData.Id);
            player.Inventory.PrimaryWeaponView.Value.Perk = newPerk;
            player.PerkManager.Add(newPerk);
        }
    }
}
