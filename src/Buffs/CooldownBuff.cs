/*
 * Each hit the player lands shortens the weapon ultimate's remaining cooldown by a fraction of
 * that remaining time that grows with stack count, with a minimum of 1.
 */
using System;
using System.Runtime.CompilerServices;
using Models;
using UniRx;

namespace Buffs
{
    public class CooldownBuff : Buff<CooldownBuff.Settings, BuffData>
    {
        [Serializable]
        public class Settings : BuffSettings
        {
            public float CooldownCount = .1f;
        }

        public CooldownBuff(Settings settings, BuffData data) : base(settings, data)
        {
        }

        public override string Description =>
            String.Format(GetBuffName(), CalculateValue() * 100);
        
        protected override void CountChanged()
        {
            // Баффу пофиг до событий - не происходит изменений
        }

        public override void Apply(PlayerStateBehaviour player)
        {
            base.Apply(player);
            
            player.OnHit
                .Subscribe(_ =>
                {
                    if (player.UltimateManager.WeaponUltimate != null)
                    {
                        // For example, a remaining 20 with CooldownCount 0.1 and Count 2 is cut by
                        // 4. A remaining 3 would give 0.6, so the floor of 1 applies instead.
                        var cooldown = Math.Max(player.UltimateManager.Cooldown.Value * CalculateValue(), 1);
                        player.UltimateManager.Cooldown.ChangeAt(-cooldown);
                    }
                })
                .AddTo(disposable);
        }

        private float CalculateValue() => ImprovementSettings.CooldownCount * ImprovementSavableData.Count;

    }
}
