/*
 * Lowers the block stamina cost multiplier by a per-level fraction through one multiply modifier.
 * The modifier is refreshed and attached in Apply and refreshed on upgrade. Cancel removes the
 * modifier before calling the base Cancel.
 */
using System;
using Models;

namespace Perks
{
  public class BlockStaminaCostPerk : Perk<BlockStaminaCostPerk.Settings, PerkData>
  {
    private readonly ModifiableValueData blockStaminaCostModifier;

    public override float DescriptionValue => CalculateValue() * 100;
    public override string Measure => "%";

    public BlockStaminaCostPerk(Settings settings, PerkData data) : base(settings, data)
    {
      // The multiply modifier is created without a start value; UpdateModifier sets it in Apply
      // before it is attached.
      blockStaminaCostModifier = new ModifiableValueData(GetType(), ModifiableValueData.ModifierType.Multiply);
    }

    public override void Apply(PlayerStateBehaviour player)
    {
      base.Apply(player);
      UpdateModifier();
      player.StatsManagerPlayer.BlockStaminaCostMultiplier.AddModifier(blockStaminaCostModifier);
    }

    protected override void OnUpgrade() => UpdateModifier();

    /// <summary>
    /// With the default 0.15 per level, level 2 gives a factor of 0.7, which DescriptionValue shows
    /// as 30.
    /// </summary>
    private void UpdateModifier() => blockStaminaCostModifier.Value = 1 - CalculateValue();

    private float CalculateValue() => ImprovementSettings.BlockStaminaCost * ImprovementSavableData.Level;

    public override void Cancel()
    {
      player.StatsManagerPlayer.BlockStaminaCostMultiplier.DeleteModifier(blockStaminaCostModifier);
      base.Cancel();
    }

    [Serializable]
    public class Settings : PerkSettings
    {
      public float BlockStaminaCost = 0.15f;
    }

  }
}
