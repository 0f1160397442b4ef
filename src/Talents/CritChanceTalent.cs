/*
 * Adds to the player's CritChance stat through a summed modifier whose value is the coefficient
 * derived from the per-level setting. The value is refreshed on upgrade and after Apply registers
 * the modifier, and Cancel removes that same modifier.
 */
using System;
using Models;

namespace Talents
{
    public class CritChanсeTalent : Talent<CritChanсeTalent.Settings, TalentData>
    {
        readonly ModifiableValueData CritChanсeData;

        public CritChanсeTalent(Settings improvementSettings, TalentData improvementData) : base(improvementSettings, improvementData)
        {
            // One modifier object per talent, so Apply and Cancel add and delete the same
            // instance.
            CritChanсeData = new ModifiableValueData(GetType(), ModifiableValueData.ModifierType.Sum);
        }

        public override string GetDescription()
        {
            // Prints the coefficient itself with a "%" sign, unlike the damage talents, which
            // multiply by 100.
            return $"{GetTalentName()}: {ImprovementSavableData.GetCoefficient(ImprovementSettings.CritChanсePerLevel)}%";
        }

        protected override void OnUpgrade()
        {
            UpdateModifier();
        }

        void UpdateModifier()
        {
            var critChanсeValue = ImprovementSavableData.GetCoefficient(ImprovementSettings.CritChanсePerLevel);
                
            CritChanсeData.Value = critChanсeValue;
        }

        public override void Apply(PlayerStateBehaviour player)
        {
            base.Apply(player);
            player.StatsManagerPlayer.CritChance.AddModifier(CritChanсeData);
            // Sets the value after adding, so the registered modifier reflects the current level.
            UpdateModifier();
        }

        public override void Cancel()
        {
            base.Cancel();
            player.StatsManagerPlayer.CritChance.DeleteModifier(CritChanсeData);
        }

        [Serializable]
        public class Settings : TalentSettings
        {
            public float CritChanсePerLevel = 2f;
        }
    }
}
