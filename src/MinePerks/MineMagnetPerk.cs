/*
 * Adds a flat bonus to a miner's magnet diameter, held in one sum modifier whose value is
 * refreshed on Apply and on each upgrade. Apply attaches the modifier and Cancel removes it.
 * Players that are not miners get no stat change.
 */
using Models;
using Perks;
using UnityEngine;

namespace MinePerks
{
  public class MineMagnetPerk : Perk<MineMagnetPerk.Settings, PerkData>
  {
    private readonly ModifiableValueData countModifier;

    public MineMagnetPerk(Settings improvementSettings, PerkData improvementData) : base(improvementSettings, improvementData)
    {
      countModifier = new ModifiableValueData(GetType(), 0, ModifiableValueData.ModifierType.Sum);
    }

    public override float DescriptionValue => CalculateValue();
    public override string Measure => Custom.MyMeasure.GetText(Custom.MeasureType.Unit);

    public override void Apply(PlayerStateBehaviour player)
    {
      base.Apply(player);
      UpdateModifier();
      if (player is Miner miner)
      {
        miner.MagnetDiameter.AddModifier(countModifier);
      }
    }
    public override void Cancel()
    {
      base.Cancel();
      if (player is Miner miner)
      {
        miner.MagnetDiameter.DeleteModifier(countModifier);
      }
    }

    protected override void OnUpgrade() => UpdateModifier();

    private void UpdateModifier() => countModifier.Value = CalculateValue();
    /// <summary>
    /// Level 1 gets the start value, and each later level adds the per-level step: with defaults,
    /// level 3 gives 2 + 1 × 2 = 4.
    /// </summary>
    private float CalculateValue() => ImprovementSettings.MagnetRadiusOnStart + ImprovementSettings.MagnetRadiusPerLevel * (ImprovementSavableData.Level - 1);

    [System.Serializable]
    public class Settings : PerkSettings
    {
      public float MagnetRadiusOnStart = 2f;
      public float MagnetRadiusPerLevel = 1;
    }

  }
}
