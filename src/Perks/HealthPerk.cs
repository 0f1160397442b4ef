/*
 * Raises the player's maximum health by a flat amount that grows with the perk level. A single Sum
 * modifier is created in the constructor and attached to the max-health value in Apply. OnUpgrade
 * rewrites that same modifier's value, and Cancel removes it. The perk has no level cap and an
 * empty description.
 */
using System;
using Communicate;
using Models;
using UnityEngine;

namespace Perks
{
    public class HealthPerk : Perk<HealthPerk.Settings, HealthPerk.Data>
    {
        /// <summary>
        /// A single instance is shared by Apply, OnUpgrade and Cancel. Because Cancel removes this
        /// exact object, it must not be replaced.
        /// </summary>
        private readonly ModifiableValueData maxHealthModifier;

        public HealthPerk(Settings settings, Data data) : base(settings, data)
        {
            maxHealthModifier = new ModifiableValueData(GetType(), ModifiableValueData.ModifierType.Sum);
        }

        /// <summary>
        /// Perk.Upgrade treats -1 as "no cap".
        /// </summary>
        public override int MaxLevel => -1;

        public override float DescriptionValue => -1;

        public override string Measure => "";

        public override string Description => "";


        public override void Apply(PlayerStateBehaviour player)
        {
            base.Apply(player);
            
            // The value is set before the modifier is attached, so max health is raised at the
            // current level straight away.
            UpdateModifier();
            player.StatsManagerPlayer.Health.MaxValue.AddModifier(maxHealthModifier, false);
        }

        public override string GetDescription()
        {
            return string.Empty;
        }

        public override void Cancel()
        {
            base.Cancel();
            
            player.StatsManagerPlayer.Health.MaxValue.DeleteModifier(maxHealthModifier);
        }

        protected override void OnUpgrade()
        {
            UpdateModifier();
        }

        private void UpdateModifier()
        {
            // This formula uses Level itself, not Level - 1, so level 0 adds nothing and level 2
            // adds 30 * 2 = 60.
            maxHealthModifier.Value = ImprovementSettings.HealthBuffPerLevel * ImprovementSavableData.Level;
        }

        [Serializable]
        public class Settings : PerkSettings
        {
            public float HealthBuffPerLevel = 30;
        }

        [Serializable]
        public class Data : PerkData
        {
        }
    }
}
