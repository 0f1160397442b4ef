/*
 * Raises the player's HealDropChence value by DropChence for as long as the blessing is applied.
 * The constructor prepares one Sum modifier; Apply adds it to the BlessingsManager and keeps that
 * manager so Cancel can remove the same modifier later.
 */
using System;
using Architecture;
using Blessings;
using Models;
using UnityEngine;

public class HealDropChenceBlessing : Blessing<HealDropChenceBlessing.Settings, HealDropChenceBlessing.Data>
{
    [Serializable]
    public class Settings : BlessingSettings
    {
        public float DropChence;
    }

    [Serializable]
    public class Data : BlessingData
    {
    }

    private readonly ModifiableValueData modifiableValueData;

    private BlessingsManager blessingsManager;

    public HealDropChenceBlessing(Settings improvementSettings, Data improvementData) : base(improvementSettings,
        improvementData)
    {
        // Building the modifier once keeps a single identity for AddModifier and DeleteModifier.
        modifiableValueData = new ModifiableValueData(GetType(), ImprovementSettings.DropChence,
            ModifiableValueData.ModifierType.Sum);
    }

    public override string GetDescription()
    {
        // Displayed as a percent, so 0.2 is formatted as 20.
        return string.Format(LocalizationManager.GetText(ImprovementSettings.LocalizatonKeyDescription), ImprovementSettings.DropChence*100);
    }

    public override void Apply(PlayerStateBehaviour player)
    {
        base.Apply(player);
        blessingsManager = player.BlessingsManager;
        // The manager saved on the previous line is the one Cancel later removes the modifier
        // from.
        blessingsManager.HealDropChence.AddModifier(modifiableValueData, false);
    }

    public override void Cancel()
    {
        base.Cancel();
        // Apply must have run first, since it assigns blessingsManager.
        blessingsManager.HealDropChence.DeleteModifier(modifiableValueData);
    }
}
