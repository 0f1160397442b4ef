/*
 * Boosts melee damage for repeated hits on the same target, tracking the last target and a capped
 * hit counter. Each pre-melee-attack event either switches target and resets the counter or
 * increments the counter up to MaxHitCount, then scales the hit's value. Each event also restarts
 * a Timer-second countdown that clears only the working flag.
 */
using System;
using Architecture;
using Communicate;
using Perks;
using UniRx;
using UnityEngine;

namespace RoguePerks
{
  public class MoreDamagePerHitSameEnemy : Perk<MoreDamagePerHitSameEnemy.Settings, PerkData>
  {
    private IDamagable targetEnemy;
    private int hitCount;

    public MoreDamagePerHitSameEnemy(Settings improvementSettings, PerkData improvementData) : base(improvementSettings, improvementData)
    { }

    public override string Description => string.Format(LocalizationManager.GetText(ImprovementSettings.DescriptionKey), ImprovementSettings.Timer, ImprovementSettings.MaxHitCount);
    public override float DescriptionValue => CalculateValue() * 100;
    public override string Measure => Custom.MyMeasure.GetText(Custom.MeasureType.Percent);

    public override void Apply(PlayerStateBehaviour player)
    {
      base.Apply(player);
      player.OnPreMeleeAttack
      .Do(x =>
      {
        if (targetEnemy != x.Target)
        {
          isWorking = false;
          targetEnemy = x.Target;
          hitCount = 0;
        }
        else
        {
          isWorking = true;
          // The int counter is compared against the float MaxHitCount, so with the default of 5
          // the damage stops growing after five repeat hits.
          if (hitCount < ImprovementSettings.MaxHitCount) hitCount++;
        }
        // At level 1 with defaults, the third hit on one target (counter 2) deals 1.2 times its
        // value; the first hit on a new target is unchanged.
        x.Value += x.Value * CalculateValue() * hitCount;
        OnAnyChange.OnNext(this);
      })
      .SelectManyLatest(_ => Observable.Timer(TimeSpan.FromSeconds(ImprovementSettings.Timer)))
      .Subscribe(x =>
      {
        isWorking = false;
        OnAnyChange.OnNext(this);
      })
      .AddTo(disposable);
    }

    public override void Cancel()
    {
      base.Cancel();
      isWorking = false;
    }

    private float CalculateValue() => ImprovementSettings.DamagePerHit + ImprovementSettings.DamagePerLevel * (ImprovementSavableData.Level - 1);

    [Serializable]
    public class Settings : PerkSettings
    {
      public float DamagePerHit = 0.1f;
      public float DamagePerLevel = 0.1f;
      public float MaxHitCount = 5;
      public float Timer = 5;
    }
  }
}
