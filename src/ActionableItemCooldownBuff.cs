/*
 * Shortens the cooldown of the player's equipped actionable artifact on every kill. The amount
 * grows with the stack count: auto-rechargeable items lose a fraction of their max cooldown, and
 * other items lose one unit. Items whose first buff is a TakeTrapBuff are skipped.
 */
using System;
using System.Linq;
using Buffs;
using UniRx;

public class ActionableItemCooldownBuff : Buff<ActionableItemCooldownBuff.Settings, BuffData>
{
    public ActionableItemCooldownBuff(Settings improvementSettings, BuffData improvementData) : base(improvementSettings, improvementData)
    {
    }

    /// <summary>
    /// Shown as a percentage: CooldownCount 0.1 with Count 2 gives 0.2, which is formatted as 20.
    /// </summary>
    public override string Description => string.Format(GetBuffName(), CalculateValue() * 100);

    protected override void CountChanged()
    {
        
    }

    public override void Apply(PlayerStateBehaviour player)
    {
        base.Apply(player);

        player.OnKill.Subscribe(_ =>
        {
            IArtifact item = player.ArtifactManager.Actionable.Value;

            // No actionable artifact is equipped, so this kill has nothing to shorten.
            if (item == null)
            {
                return;
            }

            if (item.Buffs.First() is TakeTrapBuff)
            {
                return;
            }

            if (item.Buffs.First() is IActionableBuff buff)
            {
                // Example: max cooldown 20, CooldownCount 0.1 and Count 2 remove 20 * 0.2 = 4. A
                // non-auto item always loses 1 whatever the stack count.
                var time = buff.IsAutoRechargable ? buff.Cooldown.MaxValue.Value * (ImprovementSettings.CooldownCount * ImprovementSavableData.Count) : 1f;
                buff.Cooldown.ChangeAt(-time, true);
            }
        }).AddTo(disposable);
    }

    private float CalculateValue()
    {
        return ImprovementSettings.CooldownCount * ImprovementSavableData.Count;
    }

    [Serializable]
    public class Settings : BuffSettings
    {
        public float CooldownCount = 0.1f;
    }
}
