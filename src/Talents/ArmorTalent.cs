/*
 * Adds an armor bonus to the player's Defence stat through a summed modifier. The modifier's value
 * is the coefficient that the saved talent data derives from ArmorPerLevel. That value is
 * refreshed on upgrade and right after Apply registers the modifier, and Cancel removes the
 * modifier again.
 */
using System;
using Models;

namespace Talents
{
    public class ArmorTalent : Talent<ArmorTalent.Settings, TalentData>
    {
        readonly ModifiableValueData armorData;

        public ArmorTalent(Settings improvementSettings, TalentData improvementData) : base(improvementSettings, improvementData)
        {
            // A single modifier object is kept for the talent's lifetime so that Cancel deletes
            // the same instance Apply added.
            armorData = new ModifiableValueData(GetType(), ModifiableValueData.ModifierType.Sum);
        }

        public override string GetDescription()
        {
            // Shows the coefficient itself followed by "%", with no scaling.
            return $"{GetTalentName()}: {ImprovementSavableData.GetCoefficient(ImprovementSettings.ArmorPerLevel)}%";
        }

        protected override void OnUpgrade()
        {
            UpdateModifier();
        }

        void UpdateModifier()
        {
            var armorValue = ImprovementSavableData.GetCoefficient(ImprovementSettings.ArmorPerLevel);
                
            armorData.Value = armorValue;
        }

        public override void Apply(PlayerStateBehaviour player)
        {
            base.Apply(player);
            player.StatsManagerPlayer.Defence.AddModifier(armorData);
            // The value is set after registration, so the modifier added to Defence carries the
            // current level's coefficient.
            UpdateModifier();
        }

        public override void Cancel()
        {
            base.Cancel();
            player.StatsManagerPlayer.Defence.DeleteModifier(armorData);
        }

        [Serializable]
        public class Settings : TalentSettings
        {
            public float ArmorPerLevel = 0.5f;
        }
    }
}
