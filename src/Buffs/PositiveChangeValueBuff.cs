/*
 * Applies one potion-style bonus to the player. The kind is picked at random once and kept in the
 * saved Data, so a reloaded buff keeps the same kind and amounts. The constructor fills Data on
 * first use, taking the Max setting instead of a random roll, and builds a multiplying modifier
 * from RandomModValue and an adding modifier from SumPercent. Apply attaches at most one of them
 * to the stat for the kind, ApplyEffect shows the floating potion text and handles Health's heal
 * or damage, and Cancel detaches what Apply attached. Cancel depends on the stats reference saved
 * by Apply.
 */
using System;
using Communicate;
using Effects.Base;
using Effects.Concrete;
using FMOD.Studio;
using Managers;
using Models;
using UI.General;
using UniRx;
using UnityEngine;
using Utils;
using AudioParams = FMODUnity.ParamRef;

#nullable enable

namespace Buffs
{
    public class PositiveChangeValueBuff : Buff<PositiveChangeValueBuff.Settings, PositiveChangeValueBuff.Data>
    {
        [Serializable]
        public new class Settings : BuffSettings
        {
            /// <summary>
            /// Key prefix for localized text; GetLocalize appends an optional "Em" and the enum
            /// member name to it.
            /// </summary>
            [Lean.Localization.LeanTranslationName] public string LocalizatonKeyType;

            /// <summary>
            /// Read by the constructor as the multiplier for fresh data; 1.15 becomes
            /// RandomModValue 1.15 and SumPercent 15.
            /// </summary>
            public float MaxRandomModifyPercentValue = 1.15f;
            /// <summary>
            /// Used only by the AttackSpeed branch of Apply, where it replaces RandomModValue, so
            /// the default 0.85 multiplies attack duration and first-skill minimum charge by 0.85.
            /// </summary>
            public float MinRandomModifyPercentValue = 0.85f;
        }
        
        [Serializable]
        public new class Data : BuffData
        {
            /// <summary>
            /// Whole-number percent derived from RandomModValue, e.g. 1.15 gives 15; used by the
            /// Sum modifier for crit chance, dodge and max health, and as the Health heal amount.
            /// </summary>
            public float SumPercent;
            public float RandomModValue;
            /// <summary>
            /// Set once the fields are filled; saved data with this true skips the setup, so the
            /// same kind and values come back.
            /// </summary>
            public bool IsAssigned;
            /// <summary>
            /// Uses the enum declared in RandomChangeValueBuff, so both buffs share one set of
            /// kinds and localization suffixes.
            /// </summary>
            public RandomChangeValueBuff.PotionType PotionType;
        }
    
        private IDisposable? trigger;
        private PlayerStateBehaviour? stateBehaviour;
    
        private readonly EffectFactory effectFactory;
        private readonly PotionText.Pool potionPool;
    
        private readonly string description;
        public override string Description => description;
    
        private readonly RandomChangeValueBuff.PotionType type;
        private StatsManagerPlayer? stats;
        /// <summary>
        /// Created once in the constructor; Cancel removes these same instances that Apply added.
        /// </summary>
        private readonly ModifiableValueData multiplyModifier;
        private readonly ModifiableValueData sumModifier;
        /// <summary>
        /// Created only in the AttackSpeed branch of Apply; Cancel touches it only for AttackSpeed.
        /// </summary>
        private ModifiableValueData attackSpeedModifier;
        
        public PositiveChangeValueBuff(
            Settings settings, 
            Data data,
            EffectFactory effectFactory,
            PotionText.Pool pool) : base(settings, data)
        {
            this.effectFactory = effectFactory;
            potionPool = pool;

            // Fill the fields only for fresh data, so a restored buff keeps its saved kind and
            // amounts.
            if (!data.IsAssigned)
            {
                data.PotionType = General.GetRandomEnumElement<RandomChangeValueBuff.PotionType>();
                
                data.IsAssigned = true;
                data.RandomModValue = settings.MaxRandomModifyPercentValue;
                
                // Rounding to two decimals removes float noise, e.g. a setting of 1.149999 becomes
                // 1.15.
                data.RandomModValue = (float) Math.Round(data.RandomModValue, 2);
                
                // A multiplier of exactly 1 would change nothing and give a SumPercent of 0, so it
                // is replaced by 1.10.
                if (Math.Abs(data.RandomModValue - 1f) < Mathf.Epsilon)
                {
                    data.RandomModValue = 1.10f;
                }
                
                // (1.15 - 1) * 100 comes out near 14.99998 in float, and rounding gives 15.
                data.SumPercent = Mathf.Round((data.RandomModValue - 1f) * 100);
            }
            
            // Both modifiers are built for every kind, though Apply uses at most one of them.
            multiplyModifier = new ModifiableValueData(GetType(), data.RandomModValue, ModifiableValueData.ModifierType.Multiply);
            sumModifier = new ModifiableValueData(GetType(), data.SumPercent, ModifiableValueData.ModifierType.Sum);

            type = data.PotionType;
            // Description is resolved once here with the plain key, without "Em".
            description = GetLocalize(type);
        }
    
        public override void Apply(PlayerStateBehaviour player)
        {
            base.Apply(player);
            
            // Saved so Cancel can reach the same stats object later.
            stats = player.StatsManagerPlayer;
            
            switch (ImprovementSavableData.PotionType)
            {
                case RandomChangeValueBuff.PotionType.Stamina:
                    stats.Stamina.MaxValue.AddModifier(multiplyModifier);
                    break;
                case RandomChangeValueBuff.PotionType.AttackSpeed:
                    // For AttackSpeed, the saved RandomModValue is overwritten with the Min
                    // setting. With defaults it goes from 1.15 to 0.85, and anything reading it
                    // afterwards, such as ApplyEffect, sees 0.85.
                    ImprovementSavableData.RandomModValue = ImprovementSettings.MinRandomModifyPercentValue;
                
                    ImprovementSavableData.RandomModValue = (float) Math.Round(ImprovementSavableData.RandomModValue, 2);
                
                    // A new instance on each Apply; the same object multiplies both the first
                    // skill's minimum charge and the attack duration.
                    attackSpeedModifier = new ModifiableValueData(GetType(), ImprovementSavableData.RandomModValue, ModifiableValueData.ModifierType.Multiply);
                    player.StatsManagerPlayer.FirstSkillMinCharge.AddModifier(attackSpeedModifier);
                    player.StatsManagerPlayer.AttackStats.AttackDuration.AddModifier(attackSpeedModifier);
                    break;
                case RandomChangeValueBuff.PotionType.Damage:
                    stats.Damage.AddModifier(multiplyModifier);
                    break;
                case RandomChangeValueBuff.PotionType.MovementSpeed:
                    stats.Speed.AddModifier(multiplyModifier);
                    break;
                case RandomChangeValueBuff.PotionType.CritChance:
                    // Chance stats take the additive SumPercent, e.g. +15, while the other stats
                    // are multiplied.
                    stats.CritChance.AddModifier(sumModifier);
                    break;
                case RandomChangeValueBuff.PotionType.CritDamage:
                    stats.CritMultiplier.AddModifier(multiplyModifier);
                    break;
                case RandomChangeValueBuff.PotionType.DodgeChance:
                    stats.DodgePercent.AddModifier(sumModifier);
                    break;
                case RandomChangeValueBuff.PotionType.Health:
                    // Health changes no stat here; its heal or damage happens in ApplyEffect.
                    break;
                case RandomChangeValueBuff.PotionType.MaxHealth:
                    // Dividing by 100 and multiplying back only re-rounds SumPercent, so 15 stays
                    // 15.
                    var value = Mathf.Round((ImprovementSavableData.SumPercent / 100f) * 100f);
                    
                    // Writes into the shared Sum modifier before it is added to max health.
                    sumModifier.Value = value;
                    
                    stats.Health.MaxValue.AddModifier(sumModifier);
                    // Only a positive value, here 15, is also passed to Health.ChangeAt alongside
                    // the max-health modifier.
                    if (value > 0) stats.Health.ChangeAt(value);
                    break;
            }
        }
    
        /// <summary>
        /// Shows the floating potion text at the player with RandomModValue and, for Health only,
        /// adds a heal or damage effect; no stat modifiers are touched here.
        /// </summary>
        public void ApplyEffect(PlayerStateBehaviour player)
        {
            switch (ImprovementSavableData.PotionType)
            {
                case RandomChangeValueBuff.PotionType.Stamina:
                    potionPool.Spawn(player.transform.position, $"{GetLocalize(RandomChangeValueBuff.PotionType.Stamina, true)} ", ImprovementSavableData.RandomModValue, true);
                    break;
                case RandomChangeValueBuff.PotionType.AttackSpeed:
                    // The only branch that passes false as the last Spawn argument.
                    potionPool.Spawn(player.transform.position, $"{GetLocalize(RandomChangeValueBuff.PotionType.AttackSpeed, true)} ", ImprovementSavableData.RandomModValue, false);
                    break;
                case RandomChangeValueBuff.PotionType.Damage:
                    potionPool.Spawn(player.transform.position, $"{GetLocalize(RandomChangeValueBuff.PotionType.Damage, true)} ", ImprovementSavableData.RandomModValue, true);
                    break;
                case RandomChangeValueBuff.PotionType.MovementSpeed:
                    potionPool.Spawn(player.transform.position, $"{GetLocalize(RandomChangeValueBuff.PotionType.MovementSpeed, true)} ", ImprovementSavableData.RandomModValue, true);
                    break;
                case RandomChangeValueBuff.PotionType.CritChance:
                    potionPool.Spawn(player.transform.position, $"{GetLocalize(RandomChangeValueBuff.PotionType.CritChance, true)} ", ImprovementSavableData.RandomModValue, true);
                    break;
                case RandomChangeValueBuff.PotionType.CritDamage:
                    potionPool.Spawn(player.transform.position, $"{GetLocalize(RandomChangeValueBuff.PotionType.CritDamage, true)} ", ImprovementSavableData.RandomModValue, true);
                    break;
                case RandomChangeValueBuff.PotionType.DodgeChance:
                    potionPool.Spawn(player.transform.position, $"{GetLocalize(RandomChangeValueBuff.PotionType.DodgeChance, true)} ", ImprovementSavableData.RandomModValue, true);
                    break;
                case RandomChangeValueBuff.PotionType.Health:
                    // With SumPercent 15 this gives 15 and heals; zero or a negative value goes to
                    // the damage branch.
                    var value = Mathf.Round((ImprovementSavableData.SumPercent / 100f) * 100f);
                    if (value > 0)
                    {
                        Effect effect = effectFactory.Create(
                            typeof(HealEffect),
                            1,
                            value,
                            1,
                            0.1f,
                            Rarity.Common,
                            player);
                        
                        player.AddEffect(effect);
                    }
                    else
                    {
                        // Negated so DamageEffect gets a non-negative amount, e.g. -10 becomes 10.
                        Effect effect = effectFactory.Create(
                            typeof(DamageEffect),
                            1,
                            value * -1f,
                            1,
                            0.1f,
                            Rarity.Common,
                            player);
                        
                        player.AddEffect(effect);
                    }
                    
                    potionPool.Spawn(player.transform.position, $"{GetLocalize(RandomChangeValueBuff.PotionType.Health, true)} ", ImprovementSavableData.RandomModValue, true);
                    break;
                case RandomChangeValueBuff.PotionType.MaxHealth:
                    potionPool.Spawn(player.transform.position, $"{GetLocalize(RandomChangeValueBuff.PotionType.MaxHealth, true)} ", ImprovementSavableData.RandomModValue, true);
                    break;
            }
        }
    
        public override void Cancel()
        {
            // stats is set only by Apply, so cancelling a buff that was never applied does
            // nothing.
            if (stats == null) return;
            
            // Health has no case because Apply attached nothing for it; MaxHealth removes only the
            // modifier, not health given through ChangeAt.
            switch (ImprovementSavableData.PotionType)
            {
                case RandomChangeValueBuff.PotionType.Stamina:
                    stats.Stamina.MaxValue.DeleteModifier(multiplyModifier);
                    break;
                case RandomChangeValueBuff.PotionType.AttackSpeed:
                    stats.AttackStats.AttackDuration.DeleteModifier(attackSpeedModifier);
                    stats.FirstSkillMinCharge.DeleteModifier(attackSpeedModifier);
                    break;
                case RandomChangeValueBuff.PotionType.Damage:
                    stats.Damage.DeleteModifier(multiplyModifier);
                    break;
                case RandomChangeValueBuff.PotionType.MaxHealth:
                    stats.Health.MaxValue.DeleteModifier(sumModifier);
                    break;
                case RandomChangeValueBuff.PotionType.MovementSpeed:
                    stats.Speed.DeleteModifier(multiplyModifier);
                    break;
                case RandomChangeValueBuff.PotionType.CritChance:
                    stats.CritChance.DeleteModifier(sumModifier);
                    break;
                case RandomChangeValueBuff.PotionType.CritDamage:
                    stats.CritMultiplier.DeleteModifier(multiplyModifier);
                    break;
                case RandomChangeValueBuff.PotionType.DodgeChance:
                    stats.DodgePercent.DeleteModifier(sumModifier);
                    break;
            }
        }
        
        /// <summary>
        /// Builds the key as LocalizatonKeyType, then "Em" when isEm is set, then the member name,
        /// e.g. the prefix + "Em" + "Damage", and looks it up through the localization manager.
        /// </summary>
        private string GetLocalize(RandomChangeValueBuff.PotionType type, bool isEm = false)
        {
            var word = isEm ? "Em" : "";
            return Architecture.LocalizationManager.GetText(ImprovementSettings.LocalizatonKeyType + word + type.ToString());
        }
        
        /// <summary>
        /// Stack count is ignored; the buff's strength comes only from its saved Data.
        /// </summary>
        protected override void CountChanged()
        {
        }
    }
}
