/*
 * Lowers attack stamina cost by a per-level fraction through a multiply modifier. The modifier is
 * refreshed and attached on Apply, refreshed on upgrade and removed on Cancel.
 */
using System;
using Models;
using UnityEngine;

namespace Perks
{
  public class AttackStaminaCostPerk : Perk<AttackStaminaCostPerk.Settings, PerkData>
  {
    private readonly ModifiableValueData attackStaminaCost;

    public override float DescriptionValue => CalculateValue() * 100;
    public override string Measure => "%";

    public AttackStaminaCostPerk(Settings settings, PerkData data) : base(settings, data)
    {
      attackStaminaCost = new ModifiableValueData(GetType(), ModifiableValueData.ModifierType.Multiply);
    }

    public override void Apply(PlayerStateBehaviour player)
    {
      base.Apply(player);
      UpdateModifier();
      player.StatsManagerPlayer.AttackStaminaCost.AddModifier(attackStaminaCost);
    }

    protected override void OnUpgrade() => UpdateModifier();

    /// <summary>
    /// The factor is floored at 0 so high levels cannot make the cost negative. With 0.2 per level,
    /// level 3 gives 0.4, and level 6 would give -0.2 but is held at 0.
    /// </summary>
    private void UpdateModifier() => attackStaminaCost.Value = Mathf.Max(1 - CalculateValue(), 0);

    private float CalculateValue() => ImprovementSettings.AttackCostPerLevel * ImprovementSavableData.Level;

    public override void Cancel()
    {
      base.Cancel();
      player.StatsManagerPlayer.AttackStaminaCost.DeleteModifier(attackStaminaCost);
    }

    [Serializable]
    public class Settings : PerkSettings
    {
      public float AttackCostPerLevel = 0.2f;
    }
  }
}
