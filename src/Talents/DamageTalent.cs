/*
 * Scales the player's Damage stat with a multiplicative modifier worth one plus the per-level
 * coefficient. The value is refreshed on upgrade and after Apply adds the modifier, and Cancel
 * deletes it.
 */
using System;
using Models;

namespace Talents
{
    public class DamageTalent : Talent<DamageTalent.Settings, TalentData>
    {
        readonly ModifiableValueData DamageData;

        public DamageTalent(Settings improvementSettings, TalentData improvementData) : base(improvementSettings, improvementData)
        {
            // Multiply type, so the value must be a factor around 1 rather than a bonus amount.
            DamageData = new ModifiableValueData(GetType(), ModifiableValueData.ModifierType.Multiply);
        }

        public override string GetDescription()
        {
            // Displays the bonus part only: a coefficient of 0.05 shows as "5%".
            return $"{GetTalentName()}: {ImprovementSavableData.GetCoefficient(ImprovementSettings.DamagePerLevel) * 100.0f}%";
        }

        protected override void OnUpgrade()
        {
            UpdateModifier();
        }

        void UpdateModifier()
        {
            // A coefficient of 0.05 gives a factor of 1.05.
            var damageValue = 1.0f + ImprovementSavableData.GetCoefficient(ImprovementSettings.DamagePerLevel);
                
            DamageData.Value = damageValue;
        }

        public override void Apply(PlayerStateBehaviour player)
        {
            base.Apply(player);
            player.StatsManagerPlayer.Damage.AddModifier(DamageData);
            UpdateModifier();
        }

        public override void Cancel()
        {
            base.Cancel();
            player.StatsManagerPlayer.Damage.DeleteModifier(DamageData);
        }

        [Serializable]
        public class Settings : TalentSettings
        {
            public float DamagePerLevel = 0.05f;
        }
    }
}
