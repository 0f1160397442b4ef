/*
 * Grants a shield after a run of kills made without losing health and without a shield already
 * active. Kills advance KilledCount in Data, and any drop in health resets it. Reaching KillsCount
 * creates a ShieldEffect whose value scales with stack count.
 */
using System;
using Effects.Concrete;
using UniRx;
using UnityEngine;

#nullable enable

namespace Buffs
{
    public class ShieldOnDamagelessKillsBuff : Buff<ShieldOnDamagelessKillsBuff.Settings, ShieldOnDamagelessKillsBuff.Data>
    {
        [Serializable]
        public new class Settings : BuffSettings
        {
            [Header("Кол-во киллов для щита")]
            public int KillsCount = 3;
            
            [Header("Значение Щита")]
            public int ShieldValue = 20;
        }
        
        [Serializable]
        public new class Data : BuffData
        {
            public int KilledCount;
        }
        
        private float prevHealth;

        private readonly EffectFactory effectFactory;

        public override string Description => string.Format(GetBuffName(), ImprovementSettings.KillsCount);

        public ShieldOnDamagelessKillsBuff(Settings settings, Data data, EffectFactory effectFactory) : base(settings, data)
        {
            this.effectFactory = effectFactory;
        }

        public override void Apply(PlayerStateBehaviour player)
        {
            base.Apply(player);
            player.OnKill.Subscribe(OnKillEnemy).AddTo(disposable);
            player.StatsManagerPlayer.Health.ObservableValue.Subscribe(OnHealthChanged).AddTo(disposable);

            // Baseline for OnHealthChanged, which compares each new value with the previous one.
            prevHealth = player.StatsManagerPlayer.Health.Value;
        }

        private void OnKillEnemy(DamageResponseData response)
        {
            var shieldTypeName = typeof(ShieldEffect).ToString();
            // Effects are keyed by type name; while a shield exists, kills reset the streak
            // instead of counting.
            if (!player.EffectManager.EffectDict.ContainsKey(shieldTypeName))
            {
                ImprovementSavableData.KilledCount++;
            }
            else
            {
                ImprovementSavableData.KilledCount = 0;
            }

            // With KillsCount 3, the third counted kill creates the shield and the count restarts
            // at 0.
            if (ImprovementSavableData.KilledCount < ImprovementSettings.KillsCount) return;
            ApplyShield();
            ImprovementSavableData.KilledCount = 0;
        }

        private void OnHealthChanged(float currentValue)
        {
            // Only decreases reset the streak; healing keeps it.
            if (currentValue < prevHealth)
            {
                ImprovementSavableData.KilledCount = 0;
            }

            prevHealth = currentValue;
        }
        
        private void ApplyShield()
        {
            var shieldTypeName = typeof(ShieldEffect).ToString();
            if (!player.EffectManager.EffectDict.ContainsKey(shieldTypeName))
            {
                var shieldEffect = (ShieldEffect)effectFactory.Create(
                    typeof(ShieldEffect),
                    1,
                    player);
                
                // ShieldValue times stack count, e.g. 20 * 2 = 40.
                shieldEffect.ShieldData.Value = ImprovementSettings.ShieldValue * ImprovementSavableData.Count;
                
                player.AddEffect(shieldEffect);
            }
        }

        protected override void CountChanged()
        {
        }
    }
}
