/*
 * Replaces the perk on the player's secondary weapon with a random perk of another type taken from
 * that equipment's PossiblePerks. SetPlayer captures the current perk and creates the replacement
 * up front, so GetDescription and GetNewPerkDescription can show the old and new perks before the
 * player commits. Apply then moves the perk registration in PerkManager from the old perk to the
 * new one.
 */
using System;
using System.Linq;
using Blessings;
using Factories;
using Perks;
using UnityEngine;

public class ChangeSecondaryPerkBlessing : Blessing<ChangeSecondaryPerkBlessing.Settings,
    ChangeSecondaryPerkBlessing.Data>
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

    public ChangeSecondaryPerkBlessing(Settings improvementSettings, Data improvementData, PerkFactory perkFactory) : base(
        improvementSettings,
        improvementData)
    {
        this.perkFactory = perkFactory;
    }

    public override string GetDescription()
    {
        return currentPerk.GetDescription();
    }

    public override string GetBlessingName()
    {
        return player.Inventory.SecondaryWeaponView.Value.Equipment.Name;
    }
    
    public override Sprite GetIcon()
    {
        return player.Inventory.SecondaryWeaponView.Value.UISprite;
    }
    
    public string GetNewPerkDescription()
    {
        return newPerk.GetDescription();
    }

    public override void SetPlayer(PlayerStateBehaviour player)
    {
        base.SetPlayer(player);
        
        currentPerk = player.Inventory.SecondaryWeaponView.Value.Perk;

        // Filtering by type means the current perk's type can never be picked again.
        var neededPerk = player.Inventory.SecondaryWeaponView.Value.Equipment.PossiblePerks.Where(x=>  
            x.Type!= currentPerk.GetType()).ToArray().GetRandomElement();
        
        // The replacement reuses the current perk's EquipmentId and Level, so it is created at the
        // same level for the same equipment.
        newPerk = perkFactory.Create(neededPerk, currentPerk.SavableData.EquipmentId,
            currentPerk.SavableData.Level, null);
    }
    public override void Apply(PlayerStateBehaviour player)
    {
        base.Apply(player);
        
        if (newPerk != null)
        {
            // Apply does nothing while newPerk is null. Otherwise the old perk's id is removed
            // from PerkManager before the swap, so only the new perk stays registered.
            player.PerkManager.Remove(player.Inventory.SecondaryWeaponView.Value.Perk.SavableData.Id);
            player.Inventory.SecondaryWeaponView.Value.Perk = newPerk;
            player.PerkManager.Add(newPerk);
        }
    }
}
