/*
 * Raises a miner's maximum mine count by a per-level amount and shrinks mine diameter by a fixed
 * fraction, using two modifiers built once in the constructor and reused. Apply attaches them only
 * if the count modifier is not yet in the maximum's sum list, then refills the count to the new
 * maximum. Cancel removes them and resets the count to the maximum's base. OnUpgrade recomputes
 * only the count amount.
 */
using System;
using Architecture;
using Models;
using Perks;
using UnityEngine;

namespace MinePerks
{
  public class MineCountPerk : Perk<MineCountPerk.Settings, PerkData>
  {
    private readonly ModifiableValueData countModifier;
    private readonly ModifiableValueData radiusModifier;

    public MineCountPerk(Settings improvementSettings, PerkData improvementData) : base(improvementSettings, improvementData)
    {
      countModifier = new ModifiableValueData(GetType(), 0, ModifiableValueData.ModifierType.Sum);
      // Multiply modifier for the diameter; Apply sets it to 1 - RadiusModifier, so the default
      // 0.2 gives a factor of 0.8.
      radiusModifier = new ModifiableValueData(GetType(), 0, ModifiableValueData.ModifierType.Multiply);
    }

    public override string Description => string.Format(LocalizationManager.GetText(ImprovementSettings.DescriptionKey), CalculateValue());
    /// <summary>
    /// Shows the radius cut as a percentage rounded to one decimal: 0.2 becomes 20.
    /// </summary>
    public override float DescriptionValue => (float)Math.Round(ImprovementSettings.RadiusModifier * 100f, 1);
    public override string Measure => Custom.MyMeasure.GetText(Custom.MeasureType.Percent);

    public override void Apply(PlayerStateBehaviour player)
    {
      base.Apply(player);
      radiusModifier.Value = 1f - ImprovementSettings.RadiusModifier;
      UpdateModifier();
      if (player is Miner miner && !miner.MineCount.MaxValue.SumModifiers.Contains(countModifier))
      {
        miner.Diameter.AddModifier(radiusModifier);
        miner.MineCount.MaxValue.AddModifier(countModifier);
        miner.MineCount.ChangeTo(miner.MineCount.MaxValue.Value);
      }
    }

    public override void Cancel()
    {
      base.Cancel();
      if (player is Miner miner)
      {
        miner.Diameter.DeleteModifier(radiusModifier);
        miner.MineCount.DeleteModifier(countModifier);
        miner.MineCount.ChangeTo(miner.MineCount.MaxValue.Base);
      }
    }

    protected override void OnUpgrade() => UpdateModifier();

    private void UpdateModifier() => countModifier.Value = CalculateValue();
    /// <summary>
    /// Extra mines grow linearly from level 1: CountPerLevel 1 at level 3 gives 3 more mines.
    /// </summary>
    private float CalculateValue() => ImprovementSettings.CountPerLevel * ImprovementSavableData.Level;

    [Serializable]
    public class Settings : PerkSettings
    {
      public float CountPerLevel = 1;
      public float RadiusModifier = 0.2f;
    }
  }
}
