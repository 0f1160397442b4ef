/*
 * Adds a stacking bonus to the player's KnownPotionChence stat through one additive modifier that
 * Apply registers and Cancel removes. While it stays registered, its value is recomputed on every
 * count change.
 */
using Managers;
using UnityEngine;

#nullable enable

namespace Buffs
{
    public class PotionChanceBuff : Buff<PotionChanceBuff.Settings, BuffData>
    {
        [System.Serializable]
        public new class Settings : BuffSettings
        {
            public float PotionChance = 50;
        }
        
        private readonly Models.ModifiableValueData modifiableValueData;
        
        public PotionChanceBuff(Settings improvementSettings, BuffData improvementData) : base(improvementSettings, improvementData)
        {
            // Starts at 0; SetModifier sets the real value after Apply registers it.
            modifiableValueData = new Models.ModifiableValueData(GetType(), 0f, Models.ModifiableValueData.ModifierType.Sum);
        }

        public override string Description => string.Format(GetBuffName(), ImprovementSettings.PotionChance);

        protected override void CountChanged()
        {
            SetModifier();
        }

        public override void Apply(PlayerStateBehaviour player)
        {
            base.Apply(player);
            player.StatsManagerPlayer.KnownPotionChence.AddModifier(modifiableValueData);
            SetModifier();
        }

        public override void Cancel()
        {
            base.Cancel();
            player.StatsManagerPlayer.KnownPotionChence.DeleteModifier(modifiableValueData);
        }
        
        private void SetModifier()
        {
            // PotionChance times stack count, clamped to 0..100. For example, 50 with 3 stacks
            // gives 150, which is stored as 100.
            modifiableValueData.Value = Mathf.Clamp((ImprovementSettings.PotionChance * ImprovementSavableData.Count), 0f, 100f);
        }
    }
}
