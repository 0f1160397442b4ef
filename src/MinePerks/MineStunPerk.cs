/*
 * Adds seconds to a miner's stun duration through one sum modifier. The modifier is refreshed when
 * applied and on each upgrade, attached in Apply and removed in Cancel. The description shows the
 * same computed value in seconds.
 */
using Models;
using Perks;
using UnityEngine;

namespace MinePerks
{
  public class MineStunPerk : Perk<MineStunPerk.Settings, PerkData>
  {
    private readonly ModifiableValueData countModifier;

    public MineStunPerk(Settings improvementSettings, PerkData improvementData) : base(improvementSettings, improvementData)
    {
      countModifier = new ModifiableValueData(GetType(), 0, ModifiableValueData.ModifierType.Sum);
    }

    public override float DescriptionValue => CalculateValue();
    public override string Measure => Custom.MyMeasure.GetText(Custom.MeasureType.Seconds);

    public override void Apply(PlayerStateBehaviour player)
    {
      base.Apply(player);
      UpdateModifier();
      if (player is Miner miner)
      {
        miner.StunDuration.AddModifier(countModifier);
      }
    }
    public override void Cancel()
    {
      base.Cancel();
      if (player is Miner miner)
      {
        miner.StunDuration.DeleteModifier(countModifier);
      }
    }
    protected override void OnUpgrade() => UpdateModifier();

    private void UpdateModifier() => countModifier.Value = CalculateValue();

    /// <summary>
    /// Level 1 gives the base StunDuration, and each later level adds the step: with defaults,
    /// level 3 gives 1.5 + 0.3 × 2 = 2.1 seconds.
    /// </summary>
    private float CalculateValue() => ImprovementSettings.StunDuration + ImprovementSettings.StunDurationPerLevel * (ImprovementSavableData.Level - 1);

    [System.Serializable]
    public class Settings : PerkSettings
    {
      public float StunDuration = 1.5f;
      public float StunDurationPerLevel = 0.3f;
    }
  }
}
