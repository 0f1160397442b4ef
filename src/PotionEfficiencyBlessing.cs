/*
 * Adds Efficiency as a Sum modifier to the BlessingsManager's PositivePotionEfficiency value and
 * removes it on Cancel. The modifier is created once in the constructor, and the manager is
 * captured in Apply for use by Cancel.
 */
using System;
using Architecture;
using Blessings;
using Models;

public class PotionEfficiencyBlessing : Blessing<PotionEfficiencyBlessing.Settings, PotionEfficiencyBlessing.Data>
{
    [Serializable]
    public class Settings : BlessingSettings
    {
        public float Efficiency;
    }

    [Serializable]
    public class Data : BlessingData
    {
    }

    private readonly ModifiableValueData modifiableValueData;

    private BlessingsManager blessingsManager;

    public PotionEfficiencyBlessing(Settings improvementSettings, Data improvementData) : base(
        improvementSettings, improvementData)

    {
        // Creating the modifier once lets Cancel remove exactly the entry Apply added.
        modifiableValueData = new ModifiableValueData(GetType(), ImprovementSettings.Efficiency,
            ModifiableValueData.ModifierType.Sum);
    }

    public override string GetDescription()
    {
        // Efficiency is a fraction shown as a percent: 0.25 becomes 25.
        return string.Format(LocalizationManager.GetText(ImprovementSettings.LocalizatonKeyDescription), ImprovementSettings.Efficiency*100);
    }

    public override void Apply(PlayerStateBehaviour player)
    {
        blessingsManager = player.BlessingsManager;
        // The target value is PositivePotionEfficiency, and the stored manager is reused by
        // Cancel.
        blessingsManager.PositivePotionEfficiency.AddModifier(modifiableValueData, false);
    }

    public override void Cancel()
    {
        base.Cancel();
        // Needs Apply to have run so that blessingsManager is set.
        blessingsManager.PositivePotionEfficiency.DeleteModifier(modifiableValueData);
    }
}
