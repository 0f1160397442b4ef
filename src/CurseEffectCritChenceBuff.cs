/*
 * Raises crit chance on the player's hits against targets that carry a configured effect type. The
 * check runs on each pre-hit event, before the damage resolves, and the bonus scales with the
 * stack count.
 */
using System;
using Buffs;
using Effects.Base;
using TypeReferences;
using UniRx;
using UnityEngine;

public class CurseEffectCritChenceBuff : Buff<CurseEffectCritChenceBuff.Settings, CurseEffectCritChenceBuff.Data>
{
    public CurseEffectCritChenceBuff(Settings improvementSettings, Data improvementData) : base(improvementSettings, improvementData)
    {
    }

    public override string Description => string.Format(GetBuffName(), ImprovementSettings.ChenceModifier);

    public override void Apply(PlayerStateBehaviour player)
    {
        base.Apply(player);

        player.OnPreHit.Subscribe(OnPreHitEnemy).AddTo(disposable);
    }

    private void OnPreHitEnemy(DamageData damageData)
    {
        // Only StateBehaviour targets have an effect manager to inspect, so other targets get no
        // bonus.
        if (damageData.Target is StateBehaviour state)
        {
            // The lookup key is the ToString of the configured type.
            if (state.EffectManager.EffectDict.ContainsKey(ImprovementSettings.Effect.ToString()))
            {
                // Example: ChenceModifier 0.1 with Count 3 adds 0.3 to this hit's crit chance. The
                // description shows only the per-stack value.
                damageData.CritChance += ImprovementSettings.ChenceModifier * ImprovementSavableData.Count;
            }
        }
    }

    protected override void CountChanged()
    {
        
    }

    [Serializable]
    public class Settings : BuffSettings
    {
        [Inherits(typeof(Effect))]
        public TypeReference Effect;
        public float ChenceModifier = 0.1f;
    }

    [Serializable]
    public class Data : BuffData
    {

    }
}
