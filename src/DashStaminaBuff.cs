/*
 * Lowers the stamina cost of the player's dash with a multiplicative modifier. One
 * ModifiableValueData object is created per buff. It is added to DashStaminaCost on Apply, updated
 * in place when the count changes, and removed on Cancel, so the same instance must be used
 * throughout.
 */
using System;
using Buffs;
using Managers;
using Models;

public class DashStaminaBuff : Buff<DashStaminaBuff.Settings, DashStaminaBuff.Data>
{
    private readonly ModifiableValueData modifiableValueData;
    public DashStaminaBuff(Settings improvementSettings, Data improvementData) : base(improvementSettings, improvementData)
    {
        modifiableValueData = new ModifiableValueData(GetType(), ModifiableValueData.ModifierType.Multiply);
    }

    public override string Description => string.Format(GetBuffName(), ImprovementSettings.Stamina * 100);

    protected override void CountChanged()
    {
        // Example: Stamina 0.1 with Count 3 gives a multiplier of 0.7, which makes dashes 30%
        // cheaper.
        var modifier = 1 - ImprovementSettings.Stamina * ImprovementSavableData.Count;

        modifiableValueData.Value = modifier;
    }

    public override void Apply(PlayerStateBehaviour player)
    {
        base.Apply(player);

        // The value is set before AddModifier so the stat is computed with the current stack count
        // from the start.
        var modifier = 1 - ImprovementSettings.Stamina * ImprovementSavableData.Count;

        modifiableValueData.Value = modifier;
        player.StatsManagerPlayer.DashStaminaCost.AddModifier(modifiableValueData, false);
    }

    public override void Cancel()
    {
        base.Cancel();

        // This relies on the player field set by base.Apply.
        this.player.StatsManagerPlayer.DashStaminaCost.DeleteModifier(this.modifiableValueData);
    }

    [Serializable]
    public class Settings : BuffSettings
    {
        public float Stamina = 0.1f;
    }

    [Serializable]
    public class Data : BuffData
    {
        
    }
}
