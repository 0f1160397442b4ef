/*
 * Adds extra seconds to a Warrior's stun duration in proportion to perk level. A sum modifier is
 * attached on Apply, refreshed on upgrade and removed on Cancel; other player types are ignored.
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
    public class JumpStunPerk : Perk<JumpStunPerk.Settings, PerkData>
    {
        [Serializable]
        public class Settings : PerkSettings
        {
            public float StunDurationPerLevel = 0.1f;
        }

        private ModifiableValueData modifiableData;
        public JumpStunPerk(Settings improvementSettings, PerkData improvementData) : base(improvementSettings, improvementData)
        {
            // Sum modifier starting at 0, so it adds nothing until its value is computed.
            modifiableData = new ModifiableValueData(GetType(), 0f, ModifiableValueData.ModifierType.Sum);
        }

        public override float DescriptionValue => CalculateValue();
        public override string Measure => MyMeasure.GetText(MeasureType.Seconds);

        public override void Apply(PlayerStateBehaviour player)
        {
            base.Apply(player);
            // Sets the value before the modifier is attached, so the first read already includes
            // the bonus.
            UpdateModifier();
            if (player is Warrior warrior)
            {
                warrior.StunDuration.AddModifier(modifiableData, false);
            }
        }

        public override void Cancel()
        {
            base.Cancel();
            if (player is Warrior warrior)
            {
                warrior.StunDuration.DeleteModifier(modifiableData);
            }
        }

        protected override void OnUpgrade()
        {
            UpdateModifier();
        }

        private void UpdateModifier()
        {
            modifiableData.Value = CalculateValue();
        }

        private float CalculateValue()
        {
            // Level 3 at the default 0.1 s per level adds 0.3 s, which is also the shown
            // description value.
            return ImprovementSettings.StunDurationPerLevel * ImprovementSavableData.Level;
        }
    }
}
