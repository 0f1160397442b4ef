/*
 * Gives the player immunity to damage whose source is exactly a FireEffect. Before each hit the
 * player lands, the buff sets a damage multiplier that is above 1 only while a FireEffect is on
 * the player.
 */
using System;
using Models;
using UniRx;

namespace Buffs
{
    public class FireDamageBuff : Buff<FireDamageBuff.Settings, BuffData>
    {
        [Serializable]
        public class Settings : BuffSettings
        {
            public float DamageMultiplier = .2f;
        }

        private readonly ModifiableValueData modifiableValueData;
        
        public FireDamageBuff(Settings improvementSettings, BuffData improvementData) : base(improvementSettings, improvementData)
        {
            modifiableValueData = new ModifiableValueData(GetType(), 1, ModifiableValueData.ModifierType.Multiply);
        }

        public override string Description =>
            String.Format(GetBuffName(), ImprovementSettings.DamageMultiplier * 100 * ImprovementSavableData.Count);

        protected override void CountChanged()
        {
            // Т.к. эффект выгоден всегда - нет необходимости в событиях, только в независимых
        }

        public override void Apply(PlayerStateBehaviour player)
        {
            base.Apply(player);
            player.StatsManagerPlayer.Damage.AddModifier(modifiableValueData);
            
            player.OnPreDamage
                .Where(x => x.DamageSource != null && x.DamageSource.GetType() == typeof(Effects.Concrete.FireEffect))
                .Subscribe(x =>
                {
                    // Zeroing the value before damage applies makes the player take nothing from
                    // their own burning.
                    x.Value = 0;
                }).AddTo(disposable);

            player.OnPreHit
                .Select(_ => player.EffectManager.Contains(typeof(Effects.Concrete.FireEffect)))
                .Subscribe(x =>
                {
                    // For example, DamageMultiplier 0.2 with Count 2 gives 1.4 while burning. The
                    // value holds between hits and is recomputed only on the next one.
                    modifiableValueData.Value = x ? (1 + ImprovementSettings.DamageMultiplier * ImprovementSavableData.Count) : 1;
                })
                .AddTo(disposable);
        }

        public override void Cancel()
        {
            base.Cancel();
            
            player.StatsManagerPlayer.Damage.DeleteModifier(modifiableValueData);
        }
    }
}
