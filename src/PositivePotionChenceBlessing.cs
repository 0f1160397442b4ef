/*
 * Adds Chence as a Sum modifier to the player's PositivePotionChence value and removes it on
 * Cancel. One modifier is built in the constructor, and the BlessingsManager captured in Apply is
 * reused in Cancel.
 */
using System;
using Architecture;
using Blessings;
using Models;

public class PositivePotionChenceBlessing : Blessing<PositivePotionChenceBlessing.Settings,
    PositivePotionChenceBlessing.Data>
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

    private readonly ModifiableValueData modifiableValueData;

    private BlessingsManager blessingsManager;

    public PositivePotionChenceBlessing(Settings improvementSettings, Data improvementData) : base(
        improvementSettings, improvementData)

    {
        // This single instance is what Cancel deletes, matching the one Apply added.
        modifiableValueData = new ModifiableValueData(GetType(), ImprovementSettings.Chence,
            ModifiableValueData.ModifierType.Sum);
    }

    public override string GetDescription()
    {
        // Chence is a fraction shown as a percent: 0.3 appears as 30.
        return string.Format(LocalizationManager.GetText(ImprovementSettings.LocalizatonKeyDescription), ImprovementSettings.Chence*100);
    }

    public override void Apply(PlayerStateBehaviour player)
    {
        blessingsManager = player.BlessingsManager;
        // The manager is stored here because Cancel takes no player.
        blessingsManager.PositivePotionChence.AddModifier(modifiableValueData, false);
    }

    public override void Cancel()
    {
        base.Cancel();
        // Depends on Apply having set blessingsManager.
        blessingsManager.PositivePotionChence.DeleteModifier(modifiableValueData);
    }
}
