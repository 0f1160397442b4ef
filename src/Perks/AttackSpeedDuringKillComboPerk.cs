/*
 * Shortens attack duration and the first skill's minimum charge in proportion to the current kill
 * combo, through one multiply modifier shared by both stats. Apply attaches the modifier to both
 * stats and subscribes to the combo count. The subscription starts with the current count, so the
 * modifier is correct right away, and it is added to disposable. Cancel detaches the modifier from
 * both stats.
 */
using System;
using Models;
using UniRx;
using UnityEngine;

namespace Perks
{
  public class AttackSpeedDuringKillComboPerk : Perk<AttackSpeedDuringKillComboPerk.Settings, AttackSpeedDuringKillComboPerk.Data>
  {
    private readonly ModifiableValueData attackDurationModifier;

    public override float DescriptionValue => CalculateValue() * 100;
    public override string Measure => "%";

    public AttackSpeedDuringKillComboPerk(Settings settings, Data data) : base(settings, data)
    {
      attackDurationModifier = new ModifiableValueData(GetType(), ModifiableValueData.ModifierType.Multiply);
    }

    public override void Apply(PlayerStateBehaviour player)
    {
      base.Apply(player);
      player.StatsManagerPlayer.AttackStats.AttackDuration.AddModifier(attackDurationModifier);
      player.StatsManagerPlayer.FirstSkillMinCharge.AddModifier(attackDurationModifier);
      
      player.ComboManager.KillCombo.Count
      .StartWith(player.ComboManager.KillCombo.Count.Value)
      .Subscribe(UpdateModifier)
      .AddTo(disposable);
    }

    private void UpdateModifier(int killCombo)
    {
      // The per-kill bonus is multiplied by the combo and capped at MaxSpeedBuff. At level 2 with
      // defaults each kill gives 0.1, so 4 kills give 0.4 and a factor of 0.6.
      var speedBuff = CalculateValue() * killCombo;
      speedBuff = Mathf.Min(speedBuff, ImprovementSettings.MaxSpeedBuff);
      
      attackDurationModifier.Value = 1 - speedBuff;
      // The perk counts as working only while the combo is above zero.
      isWorking = killCombo > 0;
      OnAnyChange.OnNext(this);
    }
    private float CalculateValue() => ImprovementSettings.SpeedPerEnemy + ImprovementSettings.SpeedPerLevel * (ImprovementSavableData.Level - 1);
    public override void Cancel()
    {
      base.Cancel();
      player.StatsManagerPlayer.AttackStats.AttackDuration.DeleteModifier(attackDurationModifier);
      player.StatsManagerPlayer.FirstSkillMinCharge.DeleteModifier(attackDurationModifier);
    }
    [Serializable]
    public class Settings : PerkSettings
    {
      public float SpeedPerLevel = 0.05f;
      public float SpeedPerEnemy = 0.05f;
      public float MaxSpeedBuff = 1f;
    }

    [Serializable]
    public class Data : PerkData
    { }
  }
}
