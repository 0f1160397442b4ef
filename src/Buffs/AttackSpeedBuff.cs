/*
 * Speeds up attacks for a while after each critical hit, scaled by the buff's stack count. Apply
 * attaches two multiply modifiers, one on attack duration and one on first-skill minimum charge,
 * both starting at the neutral 1. A critical hit lowers both, and they return to 1 once no
 * critical hit has come for Timer seconds. Cancel removes both modifiers.
 */
using System;
using Models;
using UniRx;

namespace Buffs
{
    public class AttackSpeedBuff : Buff<AttackSpeedBuff.Settings, BuffData>
    {
        [Serializable]
        public class Settings : BuffSettings
        {
            public float Timer = 5;
            public float SpeedMultiplier = 0.2f;
        }

        private readonly ModifiableValueData modifiableChargeValueData;
        private readonly ModifiableValueData modifiableDurationValueData;

        public AttackSpeedBuff(Settings improvementSettings, BuffData improvementData) : base(
            improvementSettings, improvementData)
        {
            modifiableChargeValueData =
                new ModifiableValueData(GetType(), 1, ModifiableValueData.ModifierType.Multiply);
            modifiableDurationValueData =
                new ModifiableValueData(GetType(), 1, ModifiableValueData.ModifierType.Multiply);
        }

        /// <summary>
        /// Shows the reduction as a percent: SpeedMultiplier 0.2 with Count 2 gives 40.
        /// </summary>
        public override string Description => string.Format(GetBuffName(),
            ImprovementSettings.SpeedMultiplier * 100 * ImprovementSavableData.Count, ImprovementSettings.Timer);

        protected override void CountChanged()
        {
            
        }

        public override void Apply(PlayerStateBehaviour player)
        {
            base.Apply(player);
            player.StatsManagerPlayer.AttackStats.AttackDuration.AddModifier(modifiableDurationValueData);
            player.StatsManagerPlayer.FirstSkillMinCharge.AddModifier(modifiableChargeValueData);
            // The Do runs on every critical hit, so the values drop at once; Throttle only delays
            // the reset and restarts its Timer window on each new critical hit.
            player.OnHit.Where(x => x.IsCritical).Do(_ =>
                {
                    // With SpeedMultiplier 0.2 and Count 2 this gives 1 - 0.4 = 0.6, so both stats
                    // are scaled to 60%.
                    modifiableChargeValueData.Value = 1 - ImprovementSettings.SpeedMultiplier * ImprovementSavableData.Count;
                    modifiableDurationValueData.Value = 1 - ImprovementSettings.SpeedMultiplier * ImprovementSavableData.Count;
                }).Throttle(TimeSpan.FromSeconds(ImprovementSettings.Timer))
                .Subscribe(_ =>
                {
                    modifiableDurationValueData.Value = 1;
                    modifiableChargeValueData.Value = 1;
                }).AddTo(disposable);
        }

        public override void Cancel()
        {
            base.Cancel();
            player.StatsManagerPlayer.AttackStats.AttackDuration.DeleteModifier(modifiableDurationValueData);
            player.StatsManagerPlayer.FirstSkillMinCharge.DeleteModifier(modifiableChargeValueData);
        }
    }
}
