/*
 * Scales a Warrior's jump radius by a multiplier that grows with perk level. The modifier is
 * attached on Apply, refreshed on upgrade and removed on Cancel; non-Warrior players are left
 * untouched.
 */
using System;
using Blessings;
using Communicate;
using Custom;
using JetBrains.Annotations;
using Models;
using Perks;
using Player;
using UniRx;

namespace WarriorJumpPerks
{
    public class JumpRadiusPerk : Perk<JumpRadiusPerk.Settings, PerkData>
    {
        [Serializable]
        public class Settings : PerkSettings
        {
            public float RadiusPerLevel = 0.1f;
        }

        private ModifiableValueData modifiableData;
        public JumpRadiusPerk(Settings improvementSettings, PerkData improvementData) : base(improvementSettings, improvementData)
        {
            // Starts at 1, the neutral multiplier, until Apply or an upgrade recomputes it.
            modifiableData = new ModifiableValueData(GetType(), 1f, ModifiableValueData.ModifierType.Multiply);
        }

        /// <summary>
        /// Shown as a percentage bonus: level 3 at 0.1 per level gives 30, while the modifier holds
        /// 1.3.
        /// </summary>
        public override float DescriptionValue => CalculateValue() * 100;
        public override string Measure => "%";

        public override void Apply(PlayerStateBehaviour player)
        {
            base.Apply(player);
            // Recomputed before attaching, so the modifier does not enter the radius with its
            // neutral starting value.
            UpdateModifier();
            if (player is Warrior warrior)
            {
                warrior.Radius.AddModifier(modifiableData, false);
            }
        }

        public override void Cancel()
        {
            base.Cancel();
            if (player is Warrior warrior)
            {
                warrior.Radius.DeleteModifier(modifiableData);
            }
        }

        protected override void OnUpgrade()
        {
            UpdateModifier();
        }

        private void UpdateModifier()
        {
            modifiableData.Value = 1 + CalculateValue();
        }

        private float CalculateValue()
        {
            return ImprovementSettings.RadiusPerLevel * ImprovementSavableData.Level;
        }
    }
}
