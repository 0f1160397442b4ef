/*
 * Adds per-level knives to a rogue's maximum knife count through one sum modifier. Apply refreshes
 * the modifier, attaches it only if it is not already in the maximum's sum list, then fills the
 * count to the new maximum. Cancel detaches it and lowers the count to the base maximum only when
 * the count is at or above that base, so a partly spent supply is kept.
 */
using Models;
using Perks;
using UnityEngine;

namespace RoguePerks
{
  public class KnifeCount : Perk<KnifeCount.Settings, PerkData>
  {
    private ModifiableValueData modifiableData;

    public KnifeCount(Settings improvementSettings, PerkData improvementData) : base(improvementSettings, improvementData)
    {
      modifiableData = new ModifiableValueData(GetType(), 0, ModifiableValueData.ModifierType.Sum);
    }

    public override float DescriptionValue => CalculateValue();
    public override string Measure => Custom.MyMeasure.GetText(Custom.MeasureType.Unit);

    public override void Apply(PlayerStateBehaviour player)
    {
      base.Apply(player);
      UpdateModifier();
      if (player is Rogue rogue && !rogue.KnifeCount.MaxValue.SumModifiers.Contains(modifiableData))
      {
        rogue.KnifeCount.MaxValue.AddModifier(modifiableData);
        rogue.KnifeCount.ChangeTo(rogue.KnifeCount.MaxValue.Value);
      }
    }

    public override void Cancel()
    {
      base.Cancel();
      if (player is Rogue rogue)
      {
        rogue.KnifeCount.MaxValue.DeleteModifier(modifiableData);
        // For example, with base 3 and 2 extra knives, holding 5 drops to 3 and holding 2 stays at
        // 2.
        if (rogue.KnifeCount.Value >= rogue.KnifeCount.MaxValue.Base)
        {
          rogue.KnifeCount.ChangeTo(rogue.KnifeCount.MaxValue.Base);
        }
      }
    }

    protected override void OnUpgrade() => UpdateModifier();

    private void UpdateModifier() => modifiableData.Value = CalculateValue();
    private float CalculateValue() => ImprovementSettings.CountPerLevel * ImprovementSavableData.Level;

    [System.Serializable]
    public class Settings : PerkSettings
    {
      public int CountPerLevel = 1;
    }
  }
}
