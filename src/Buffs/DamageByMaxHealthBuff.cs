/*
 * Trades maximum health for damage. Apply registers one neutral Multiply modifier on max health
 * and one on damage, and SetModifiers rewrites both whenever the stack count changes. Cancel
 * removes both.
 */
using System;
using Managers;
using Models;
using UnityEngine;

namespace Buffs
{
    public class DamageByMaxHealthBuff : Buff<DamageByMaxHealthBuff.Settings, BuffData>
    {
        [Serializable]
        public class Settings : BuffSettings
        {
            public float HealthPercent = .1f;
            public float DamagePercent = .2f;
        }

        public override string Description =>
            String.Format(GetBuffName(), Mathf.RoundToInt(ImprovementSettings.DamagePercent * 100), Mathf.RoundToInt(ImprovementSettings.HealthPercent * 100));

        private StatsManagerPlayer playerStatsManager;
        private ModifiableValueData healthModifier;
        private ModifiableValueData damageModifier;

        public DamageByMaxHealthBuff(Settings settings, BuffData data) : base(settings, data)
        {
        }

        public override void Apply(PlayerStateBehaviour player)
        {
            base.Apply(player);

            playerStatsManager = player.StatsManagerPlayer;
            
            healthModifier = new ModifiableValueData(GetType(), 1, ModifiableValueData.ModifierType.Multiply);
            playerStatsManager.Health.MaxValue.AddModifier(healthModifier);

            damageModifier = new ModifiableValueData(GetType(), 1, ModifiableValueData.ModifierType.Multiply);
            playerStatsManager.Damage.AddModifier(damageModifier);

            // Both modifiers are registered at 1 first, so this call sets their real values.
            SetModifiers();
        }

        public override void Cancel()
        {
            base.Cancel();
            
            playerStatsManager.Health.MaxValue.DeleteModifier(healthModifier);
            playerStatsManager.Damage.DeleteModifier(damageModifier);
        }

        protected override void CountChanged() => SetModifiers();

        private void SetModifiers()
        {
            // For example, with HealthPercent 0.1, DamagePercent 0.2 and Count 3, max health is
            // scaled by 0.7 and damage by 1.6. Each stack lowers the health factor by
            // HealthPercent, so it reaches 0 at Count 10 with the defaults.
            healthModifier.Value = 1 - (ImprovementSettings.HealthPercent * ImprovementSavableData.Count);
            damageModifier.Value = 1 + (ImprovementSettings.DamagePercent * ImprovementSavableData.Count);
        }
    }
}
