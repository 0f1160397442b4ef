/*
 * Perk that speeds up shooting as the kill combo grows. On Apply it adds a multiply modifier to
 * the shoot duration multiplier and follows the combo count, starting from its current value. Each
 * update sets the modifier to 1 plus the per-enemy bonus times the combo, capped by MaxSpeedBuff,
 * and marks the perk working while the combo is above zero. Cancel removes the modifier.
 */
using System;
using Models;
using UnityEngine;
using UniRx;

namespace Perks
{
    public class ShootSpeedDuringKillComboPerk : Perk<ShootSpeedDuringKillComboPerk.Settings, ShootSpeedDuringKillComboPerk.Data>
    {
        private readonly ModifiableValueData shootDurationModifier;

        /// <summary>
        /// The per-enemy bonus shown as a whole percent. With the defaults at level 3: 0.05 + 0.05
        /// * 2 = 0.15, shown as 15.
        /// </summary>
        public override float DescriptionValue => Mathf.RoundToInt(CalculateValue() * 100);

        public override string Measure => "%";

        public ShootSpeedDuringKillComboPerk(Settings settings, Data data) : base(settings, data)
        {
            shootDurationModifier = new ModifiableValueData(GetType(), ModifiableValueData.ModifierType.Multiply);
        }

        public override void Apply(PlayerStateBehaviour player)
        {
            base.Apply(player);
            player.StatsManagerPlayer.ShootStats.ShootDurationMultiplier.AddModifier(shootDurationModifier);
            (player.ComboManager.KillCombo.Count.StartWith((player.ComboManager.KillCombo.Count.Value)))
                .Subscribe(UpdateModifier)
                .AddTo(disposable);
        }

        private void UpdateModifier(int killCombo)
        {
            // With the defaults at level 1, a combo of 4 gives 0.2 and a multiplier of 1.2. A
            // combo of 30 gives 1.5, which is capped to 1, for a multiplier of 2.
            float value = CalculateValue() * killCombo;
            value = Mathf.Min(value, ImprovementSettings.MaxSpeedBuff);
            shootDurationModifier.Value = 1 + value;
            isWorking = killCombo > 0;
            OnAnyChange.OnNext(this);
        }

        private float CalculateValue()
        {
            // Level 1 gets only SpeedPerEnemy; each level above it adds SpeedPerLevel.
            return ImprovementSettings.SpeedPerEnemy + ImprovementSettings.SpeedPerLevel * (ImprovementSavableData.Level - 1);
        }

        public override void Cancel()
        {
            base.Cancel();
            player.StatsManagerPlayer.ShootStats.ShootDurationMultiplier.DeleteModifier(shootDurationModifier);
        }

        [Serializable]
        public class Settings : PerkSettings
        {
            public float SpeedPerLevel = 0.05f;
            public float SpeedPerEnemy = 0.05f;
            public float MaxSpeedBuff = 1f;
        }

        [Serializable]
        public class Data : PerkData
        {
        }
    }
}
