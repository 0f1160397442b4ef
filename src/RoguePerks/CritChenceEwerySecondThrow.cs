/*
 * Adds crit chance to every Throw-th arrow hit, counting hits in a field that only grows. Each
 * shot reports as the working flag whether the current count is a multiple of Throw. Each pre-hit
 * event increments the count first, then boosts crit chance when the new count is such a multiple.
 */
using Perks;
using UniRx;
using UnityEngine;

namespace RoguePerks
{
  public class CritChenceEwerySecondThrow : Perk<CritChenceEwerySecondThrow.Settings, PerkData>
  {
    private int hitCount;

    public CritChenceEwerySecondThrow(Settings improvementSettings, PerkData improvementData) : base(improvementSettings, improvementData)
    {
    }

    public override float DescriptionValue => CalculateValue();
    public override string Measure => Custom.MyMeasure.GetText(Custom.MeasureType.Percent);

    public override void Apply(PlayerStateBehaviour player)
    {
      base.Apply(player);
      player.OnShoot
      .Select(_ => hitCount % ImprovementSettings.Throw == 0)
      .Subscribe(x =>
      {
        isWorking = x;
        OnAnyChange.OnNext(this);
      })
      .AddTo(disposable);
      
      player.OnPreArrowHit
      .Do(_ => hitCount++)
      .Where(_ => hitCount % ImprovementSettings.Throw == 0)
      .Subscribe(x => x.CritChance += CalculateValue())
      .AddTo(disposable);
    }

     /// <summary>
     /// Level 1 gives CritChense, and CritChensePerLevel is added for each later level: by default
     /// level 2 gives 1.05.
     /// </summary>
     private float CalculateValue() => ImprovementSettings.CritChense + ImprovementSettings.CritChensePerLevel * (ImprovementSavableData.Level - 1);

    [System.Serializable]
      public class Settings : PerkSettings
      {
        public int Throw = 2;
        public float CritChense = 1f;
        public float CritChensePerLevel = 0.05f;
      }
  }
}
