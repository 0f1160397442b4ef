/*
 * Shortens attack duration and the first skill's minimum charge while the movement input is zero,
 * using one multiply modifier attached to both stats. Apply reads the current movement first, so
 * the modifier is right before any input change, then follows every later movement value. Cancel
 * detaches the modifier from both stats.
 */
using System;
using Models;
using UniRx;
using UnityEngine;

namespace Perks
{
  public class AttackSpeedOnStayPerk : Perk<AttackSpeedOnStayPerk.Settings, PerkData>
  {
    private readonly ModifiableValueData shootDurationModifier;

    public override float DescriptionValue => CalculateValue() * 100;
    public override string Measure => "%";

    public AttackSpeedOnStayPerk(Settings settings, PerkData data) : base(settings, data)
    {
      shootDurationModifier = new ModifiableValueData(GetType(), ModifiableValueData.ModifierType.Multiply);
    }

    public override void Apply(PlayerStateBehaviour player)
    {
      base.Apply(player);
      player.StatsManagerPlayer.AttackStats.AttackDuration.AddModifier(shootDurationModifier);
      player.StatsManagerPlayer.FirstSkillMinCharge.AddModifier(shootDurationModifier);
      var movement = player.PlayerInputManager.Movement.Value;
      UpdateModifier(movement);
      player.PlayerInputManager.Movement
      .Subscribe(UpdateModifier)
      .AddTo(disposable);
    }

    /// <summary>
    /// An upgrade recomputes as if the player were standing still, whatever the current input is.
    /// </summary>
    protected override void OnUpgrade() => UpdateModifier(Vector2.zero);

    private void UpdateModifier(Vector2 movement)
    {
      isWorking = movement == Vector2.zero;
      OnAnyChange.OnNext(this);
      // At level 2 with the default 0.25 per level, the factor while standing is 0.5. Any movement
      // sets it back to 1.
      shootDurationModifier.Value = movement == Vector2.zero ? 1 - CalculateValue() : 1;
    }

    private float CalculateValue() => ImprovementSettings.AttackSpeedPerLevel * ImprovementSavableData.Level;

    public override void Cancel()
    {
      base.Cancel();
      player.StatsManagerPlayer.AttackStats.AttackDuration.DeleteModifier(shootDurationModifier);
      player.StatsManagerPlayer.FirstSkillMinCharge.DeleteModifier(shootDurationModifier);
    }

    [Serializable]
    public class Settings : PerkSettings
    {
      public float AttackSpeedPerLevel = 0.25f;
    }
  }
}
