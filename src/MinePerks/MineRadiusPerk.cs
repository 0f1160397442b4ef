/*
 * Enlarges a miner's mine diameter through one multiply modifier whose value is 1 plus a per-level
 * fraction. Apply refreshes and attaches it, OnUpgrade refreshes it, and Cancel removes it.
 * Players that are not miners are left untouched.
 */
using Models;
using Perks;
using UnityEngine;

namespace MinePerks
{
  public class MineRadiusPerk : Perk<MineRadiusPerk.Settings, PerkData>
  {
    private readonly ModifiableValueData countModifier;

    public MineRadiusPerk(Settings improvementSettings, PerkData improvementData) : base(improvementSettings, improvementData)
    {
      countModifier = new ModifiableValueData(GetType(), 0, ModifiableValueData.ModifierType.Multiply);
    }

    public override float DescriptionValue => CalculateValue() * 100;
    public override string Measure => Custom.MyMeasure.GetText(Custom.MeasureType.Percent);

    public override void Apply(PlayerStateBehaviour player)
    {
      base.Apply(player);
      UpdateModifier();
      if (player is Miner miner)
      {
        miner.Diameter.AddModifier(countModifier);
      }
    }
    protected override void OnUpgrade() => UpdateModifier();
    public override void Cancel()
    {
      base.Cancel();
      if (player is Miner miner)
      {
        miner.Diameter.DeleteModifier(countModifier);
      }
    }
    /// <summary>
    /// Adding 1 turns the bonus into a factor: RadiusPerLevel 0.1 at level 2 gives 1.2, which
    /// DescriptionValue shows as 20.
    /// </summary>
    private void UpdateModifier() => countModifier.Value = 1f + CalculateValue();

    /// <summary>
    /// With the default RadiusPerLevel of 1, level 1 already gives a factor of 2.
    /// </summary>
    private float CalculateValue() => ImprovementSettings.RadiusPerLevel * ImprovementSavableData.Level;

    [System.Serializable]
    public class Settings : PerkSettings
    {
      public float RadiusPerLevel = 1;
    }
  }
}
