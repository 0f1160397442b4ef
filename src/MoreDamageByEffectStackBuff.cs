/*
 * Raises each outgoing player hit according to how many effect stacks the target carries and how
 * many copies of this buff the player holds.
 */
using System;
using Architecture;
using Buffs;
using UniRx;
using UnityEngine;

public class MoreDamageByEffectStackBuff : Buff<MoreDamageByEffectStackBuff.Settings, BuffData>
{
    [Serializable]
    public class Settings : BuffSettings
    {
        [Header("Множитель урона при эффекте")]
        public float DamageMultiplier = 0.02f;
    }

    public override string Description => string.Format(GetBuffName(), ImprovementSettings.DamageMultiplier * 100);

    public MoreDamageByEffectStackBuff(Settings settings, BuffData data) : base(settings, data)
    {
        
    }

    public override void Apply(PlayerStateBehaviour player)
    {
        base.Apply(player);

        player.OnPreHit
            .Subscribe(OnPreHitEnemy)
            .AddTo(disposable);
    }

    private void OnPreHitEnemy(DamageData damageData)
    {
        if (damageData.Target is StateBehaviour state)
        {
            // With multiplier 0.02, Count 2 and 5 stacks, percent is 1 + 0.2 = 1.2, so 50 damage
            // becomes 60; zero stacks leaves damage unchanged, and targets that are not a
            // StateBehaviour are skipped.
            var percent = 1 + ImprovementSettings.DamageMultiplier * ImprovementSavableData.Count *
                state.EffectManager.StackCount;
            damageData.Value *= percent;
        }
    }
    
    protected override void CountChanged()
    {
    }
}
