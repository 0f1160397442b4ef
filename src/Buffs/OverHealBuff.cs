/*
 * Turns healing beyond maximum health into a shield. Each positive change reported by
 * Health.OnChanged becomes an overheal amount. Any positive overheal is added to the player's
 * ShieldEffect, or starts a new one if the player has none.
 */
using System;

using Effects.Base;

using Effects.Concrete;


using Managers;

using Models;

using UniRx;

using UnityEngine;

using Zenject;

namespace Buffs
{
    public class OverHealBuff : Buff<OverHealBuff.Settings, BuffData>
    {
        private AudioManagerFmod audioManager;
        private EffectFactory effectFactory;

        public OverHealBuff(Settings improvementSettings, BuffData improvementData, AudioManagerFmod audioManager, EffectFactory effectFactory) : base(improvementSettings, improvementData)
        {
            this.audioManager = audioManager;
            this.effectFactory = effectFactory;
        }

        public override string Description => GetBuffName();

        protected override void CountChanged()
        {

        }

        public override void Apply(PlayerStateBehaviour player)
        {
            base.Apply(player);
            player.StatsManagerPlayer.Health.OnChanged
                    .Where(x => x > 0)
                    .Select(x =>
                    {
                        var health = player.StatsManagerPlayer.Health.Value;
                        var maxHealth = player.StatsManagerPlayer.Health.MaxValue.Value;
                        // With health 90, max 100 and a change of 25, this gives 15. A change that
                        // stays within the max gives zero or less and is dropped.
                        return (health + x) - maxHealth;
                    })
                    .Where(overHeal => overHeal > 0f)
                    .Subscribe(overHeal =>
                    {
                        // Effects are keyed by their type's full name, which is how this finds the
                        // player's existing shield.
                        string key = typeof(ShieldEffect).ToString();
                        if (player.EffectManager.EffectDict.ContainsKey(key))
                        {
                            ShieldEffect shieldEffect = (ShieldEffect)player.EffectManager.EffectDict[key];
                            shieldEffect.ShieldData.Value += overHeal;
                            // The cap is MaxShield times Count: 20 with one stack, 40 with two. At
                            // one stack, a shield of 15 that receives 10 more ends at 20.
                            shieldEffect.ShieldData.Value = Mathf.Min(shieldEffect.ShieldData.Value, ImprovementSettings.MaxShield * ImprovementSavableData.Count);
                        }
                        else
                        {
                            // A new shield starts with exactly the overheal amount.
                            ShieldEffect shieldEffect = (ShieldEffect)effectFactory.Create(typeof(ShieldEffect), 1, player);
                            shieldEffect.ShieldData.Value = overHeal;
                            player.AddEffect(shieldEffect);
                        }
                    })
                    .AddTo(disposable);
        }

        [Serializable]
        public class Settings : BuffSettings
        {
            public int MaxShield = 20;
        }
    }
}
