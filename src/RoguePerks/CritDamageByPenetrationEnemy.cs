/*
 * Grants a temporary crit-multiplier bonus after a fully charged melee attack, scaled by how many
 * pre-melee-attack events were counted. Apply registers a sum modifier on the player's crit
 * multiplier, and Cancel removes it. Two subscriptions share one filtered stream of charged
 * attacks: one adds the bonus once the player enters a state other than the attack state, the
 * other clears the bonus and the count when the timer ends.
 */
using System;
using Architecture;
using Models;
using Perks;
using UniRx;
using UnityEngine;
using static Models.ModifiableValueData;

namespace RoguePerks
{
  public class CritDamageByPenetrationEnemy : Perk<CritDamageByPenetrationEnemy.Settings, CritDamageByPenetrationEnemy.Data>
  {
    private readonly ModifiableValueData modifiableValueData;
    private int penetratedCount;

    public CritDamageByPenetrationEnemy(Settings improvementSettings, Data improvementData) : base(improvementSettings, improvementData)
    {
      modifiableValueData = new ModifiableValueData(GetType(), ModifierType.Sum);
    }

    public override string Description => string.Format(LocalizationManager.GetText(ImprovementSettings.DescriptionKey), ImprovementSettings.Timer);
    public override float DescriptionValue => CalculateValue() * 100;
    public override string Measure => "%";

    public override void Apply(PlayerStateBehaviour player)
    {
      base.Apply(player);

      player.StatsManagerPlayer.CritMultiplier.AddModifier(modifiableValueData);

      // Every pre-melee attack is counted, but only charged ones that occur while isWorking is
      // false pass on; ShareReplay lets both subscriptions use the same emissions.
      IObservable<DamageData> damageDataObs = player.OnPreMeleeAttack
      .Do(_ => penetratedCount++)
      .Where(_ => player.Inventory.DynamicWeaponView.Value.AttackCharge.IsMaxValue && !isWorking)
      .ShareReplay();

      damageDataObs
      .SelectManyLatest(_ => player.CurrentState.Where(x => x.GetType() != typeof(AttackStatePlayer)).FirstOrDefault())
      .Subscribe(x =>
      {
        isWorking = true;
        OnAnyChange.OnNext(this);
        int minerPenetratedCount = penetratedCount;
        // At level 2 with default settings the per-count value is 0.08, so three counted attacks
        // add 0.24.
        modifiableValueData.Value += CalculateValue() * minerPenetratedCount;
      })
      .AddTo(disposable);

      // SelectManyLatest restarts the timer for each charged attack that passes the filter.
      damageDataObs
      .SelectManyLatest(_ => Observable.Timer(TimeSpan.FromSeconds(ImprovementSettings.Timer)))
      .Subscribe(_ =>
      {
        isWorking = false;
        OnAnyChange.OnNext(this);
        modifiableValueData.Value = 0;
        penetratedCount = 0;
      })
      .AddTo(disposable);
    }

    public override void Cancel()
    {
      base.Cancel();
      player.StatsManagerPlayer.CritMultiplier.DeleteModifier(modifiableValueData);
    }

    /// <summary>
    /// Level 1 yields CritDamage alone.
    /// </summary>
    private float CalculateValue() => ImprovementSettings.CritDamage + ImprovementSettings.CritDamagePerLevel * (ImprovementSavableData.Level - 1);

    [Serializable]
    public class Data : PerkData
    {
      public float Counter;
    }

    [Serializable]
    public class Settings : PerkSettings
    {
      public float CritDamage = 0.05f;
      public float CritDamagePerLevel = 0.03f;
      public float Timer = 5;
    }
  }
}
