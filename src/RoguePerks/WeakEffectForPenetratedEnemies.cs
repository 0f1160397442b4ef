/*
 * Applies a weak effect to the target of each melee attack made with a fully charged weapon. The
 * effect comes from the injected factory, with a strength from the level formula and a duration of
 * Timer seconds. It is added to the target's StateBehaviour component. The subscription is added
 * to disposable.
 */
using System;
using Architecture;
using Effects.Concrete;
using Perks;
using UniRx;
using UnityEngine;

namespace RoguePerks
{
  public class WeakEffectForPenetratedEnemies : Perk<WeakEffectForPenetratedEnemies.Settings, PerkData>
  {
    EffectFactory effectFactory;

    public WeakEffectForPenetratedEnemies(Settings improvementSettings, PerkData improvementData, EffectFactory effectFactory) : base(improvementSettings, improvementData)
    {
      this.effectFactory = effectFactory;
    }
    /// <summary>
    /// The description's format argument is the duration, while DescriptionValue shows the
    /// strength.
    /// </summary>
    public override string Description => string.Format(LocalizationManager.GetText(ImprovementSettings.DescriptionKey), ImprovementSettings.Timer);
    public override float DescriptionValue => CalculateValue();
    public override string Measure => Custom.MyMeasure.GetText(Custom.MeasureType.Unit);

    public override void Apply(PlayerStateBehaviour player)
    {
      base.Apply(player);
      player.OnPreMeleeAttack
      .Where(_ => player.Inventory.DynamicWeaponView.Value.AttackCharge.IsMaxValue)
      .Subscribe(x =>
      {
        var weakEffect = effectFactory.Create(typeof(WeakEffect), 1, CalculateValue(), 0, ImprovementSettings.Timer, Rarity.Common, player);
        (x.Target.GameObject.GetComponent<StateBehaviour>()).AddEffect(weakEffect);
      })
      .AddTo(disposable);
    }

    /// <summary>
    /// Level 1 gives Damage, and each later level adds DamagePerLevel: level 3 gives 0.2 + 0.05 × 2
    /// = 0.3, which DescriptionValue shows unchanged.
    /// </summary>
    private float CalculateValue() => ImprovementSettings.Damage + ImprovementSettings.DamagePerLevel * (ImprovementSavableData.Level - 1);

    [Serializable]
    public class Settings : PerkSettings
    {
      public float Damage = 0.2f;
      public float DamagePerLevel = 0.05f;
      public float Timer = 5f;
    }
  }
}
