/*
 * Rolls a random potion kind and a good or bad multiplier on first creation, saves both in Data,
 * and applies the result to one player stat. The roll reads the player's blessings: one outcome in
 * PositivePotionChence gives the Min setting, and the rest give Max plus PositivePotionEfficiency.
 * Apply attaches a multiply or sum modifier for the kind, ApplyEffect shows the potion text and
 * does Health's one-off heal or damage, and Cancel detaches the modifiers through the stats saved
 * by Apply. PositiveChangeValueBuff also uses the PotionType enum declared here.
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
    public class RandomChangeValueBuff : Buff<RandomChangeValueBuff.Settings, RandomChangeValueBuff.Data>
    {
        [Serializable]
        public new class Settings : BuffSettings
        {
            [Lean.Localization.LeanTranslationName] public string LocalizatonKeyType;

            /// <summary>
            /// Base multiplier for a good roll, before PositivePotionEfficiency is added.
            /// </summary>
            public float MaxRandomModifyPercentValue = 1.10f;
            /// <summary>
            /// Multiplier for a bad roll; 0.90 gives SumPercent -10.
            /// </summary>
            public float MinRandomModifyPercentValue = 0.90f;
        }
        
        [Serializable]
        public new class Data : BuffData
        {
            public float SumPercent;
            public float RandomModValue;
            /// <summary>
            /// True once the roll is stored; later constructions with this data reuse the saved
            /// kind and values instead of rolling again.
            /// </summary>
            public bool IsAssigned;
            public PotionType PotionType;
        }
    
        /// <summary>
        /// Chosen at random in the constructor and switched on by Apply, ApplyEffect and Cancel,
        /// here and in PositiveChangeValueBuff. Member names also end the localization keys built
        /// by GetLocalize.
        /// </summary>
        public enum PotionType
        {
            Stamina,
            AttackSpeed,
            Damage,
            MaxHealth,
            Health,
            MovementSpeed,
            CritChance,
            CritDamage,
            DodgeChance,
        }
    
        private IDisposable? trigger;
        private readonly EffectFactory effectFactory;
        private readonly PotionText.Pool potionPool;
    
        private readonly string description;
        public override string Description => description;
    
        private readonly PotionType type;
        private StatsManagerPlayer? stats;
        private readonly ModifiableValueData multiplyModifier;
        private readonly ModifiableValueData sumModifier;
        /// <summary>
        /// Built in Apply only for AttackSpeed, holding the inverted multiplier.
        /// </summary>
        private ModifiableValueData multiplyModifierAttackSpeed;

        /// <summary>
        /// With default settings this is true for Max rolls and false for Min rolls, since the
        /// constructor never stores exactly 1 for fresh data.
        /// </summary>
        public bool IsPositive => ImprovementSavableData.RandomModValue >= 1f;
        
        public RandomChangeValueBuff(
            Settings settings, 
            Data data,
            EffectFactory effectFactory,
            PotionText.Pool pool,
            PlayersManager playersManager) : base(settings, data)
        {
            this.effectFactory = effectFactory;
            potionPool = pool;
            
            // Roll only for fresh data; restored data keeps its kind and values.
            if (!data.IsAssigned)
            {
                var player = playersManager.Player;
                
                data.PotionType = General.GetRandomEnumElement<PotionType>();
                
                data.IsAssigned = true;

                // PositivePotionChence is rounded to a whole number and used as the exclusive
                // upper end of the roll.
                var positivePotionChence = Mathf.RoundToInt(player.BlessingsManager.PositivePotionChence.Value);
                // Unity's integer Range excludes the maximum. With a chance of 4 the roll is 0..3,
                // so the bad Min value comes up one time in four; a chance of 1 always rolls 0.
                var roll = UnityEngine.Random.Range(0, positivePotionChence);
                // Example: Max 1.10 plus efficiency 0.05 gives 1.15, while a roll of 0 gives 0.90.
                data.RandomModValue = roll == 0 ?
                    settings.MinRandomModifyPercentValue :
                    settings.MaxRandomModifyPercentValue + player.BlessingsManager.PositivePotionEfficiency.Value;
                
                // Two decimals keep SumPercent whole, e.g. 1.15 gives 15 and 0.90 gives -10.
                data.RandomModValue = (float) Math.Round(data.RandomModValue, 2);
                
                // A multiplier of exactly 1 would change nothing, so it is raised to 1.10.
                if (Math.Abs(data.RandomModValue - 1f) < Mathf.Epsilon)
                {
                    data.RandomModValue = 1.10f;
                }
                
                // Negative for bad rolls, which the Sum modifiers and the Health branch then apply
                // as a penalty.
                data.SumPercent = Mathf.Round((data.RandomModValue - 1f) * 100);
            }
            multiplyModifier = new ModifiableValueData(GetType(), data.RandomModValue, ModifiableValueData.ModifierType.Multiply);
            sumModifier = new ModifiableValueData(GetType(), data.SumPercent, ModifiableValueData.ModifierType.Sum);

            type = data.PotionType;
            // Description uses the key without the "Em" part.
            description = GetLocalize(type);
        }
    
        public override void Apply(PlayerStateBehaviour player)
        {
            base.Apply(player);
            
            // Kept for Cancel, which skips everything while it is null.
            stats = player.StatsManagerPlayer;
            
            switch (ImprovementSavableData.PotionType)
            {
                case PotionType.Stamina:
                    stats.Stamina.MaxValue.AddModifier(multiplyModifier);
                    break;
                case PotionType.AttackSpeed:
                    // Reflects the multiplier around 1 because a shorter attack duration is
                    // faster: 1.15 becomes 0.85, and 0.90 becomes 1.10.
                    var randomModValue = ImprovementSavableData.RandomModValue > 1f ? 
                        1f - (ImprovementSavableData.RandomModValue - 1f) : 1f + (1f - ImprovementSavableData.RandomModValue);
                
                    multiplyModifierAttackSpeed = new ModifiableValueData(GetType(), randomModValue, ModifiableValueData.ModifierType.Multiply);
                    stats.AttackStats.AttackDuration.AddModifier(multiplyModifierAttackSpeed);
                    // The same instance goes on both stats, so Cancel can remove it from each.
                    stats.FirstSkillMinCharge.AddModifier(multiplyModifierAttackSpeed);
                    break;
                case PotionType.Damage:
                    stats.Damage.AddModifier(multiplyModifier);
                    break;
                case PotionType.MovementSpeed:
                    stats.Speed.AddModifier(multiplyModifier);
                    break;
                case PotionType.CritChance:
                    // Crit and dodge chance take the additive percent, e.g. +10 or -10, instead of
                    // the multiplier.
                    stats.CritChance.AddModifier(sumModifier);
                    break;
                case PotionType.CritDamage:
                    stats.CritMultiplier.AddModifier(multiplyModifier);
                    break;
                case PotionType.DodgeChance:
                    stats.DodgePercent.AddModifier(sumModifier);
                    break;
                case PotionType.Health:
                    // Nothing persistent for Health; ApplyEffect does the heal or damage.
                    break;
                case PotionType.MaxHealth:
                    // Re-rounds SumPercent to itself, so -10 stays -10; the result is written into
                    // sumModifier before it is added to max health.
                    var value = Mathf.Round((ImprovementSavableData.SumPercent / 100f) * 100f);
                    
                    sumModifier.Value = value;
                    
                    stats.Health.MaxValue.AddModifier(sumModifier);
                    // Only a positive bonus is also passed to Health.ChangeAt; a penalty lowers
                    // the max alone.
                    if (value > 0) stats.Health.ChangeAt(value);
                    break;
            }
        }
    
        /// <summary>
        /// The visual and one-off part of the potion, separate from Apply. It spawns the floating
        /// text with the multiplier at the player and, for Health, adds a heal or damage effect
        /// sized by SumPercent.
        /// </summary>
        public void ApplyEffect(PlayerStateBehaviour player)
        {
            switch (ImprovementSavableData.PotionType)
            {
                case PotionType.Stamina:
                    potionPool.Spawn(player.transform.position, $"{GetLocalize(PotionType.Stamina, true)} ", ImprovementSavableData.RandomModValue, true);
                    break;
                case PotionType.AttackSpeed:
                    potionPool.Spawn(player.transform.position, $"{GetLocalize(PotionType.AttackSpeed, true)} ", ImprovementSavableData.RandomModValue, true);
                    break;
                case PotionType.Damage:
                    potionPool.Spawn(player.transform.position, $"{GetLocalize(PotionType.Damage, true)} ", ImprovementSavableData.RandomModValue, true);
                    break;
                case PotionType.MovementSpeed:
                    potionPool.Spawn(player.transform.position, $"{GetLocalize(PotionType.MovementSpeed, true)} ", ImprovementSavableData.RandomModValue, true);
                    break;
                case PotionType.CritChance:
                    potionPool.Spawn(player.transform.position, $"{GetLocalize(PotionType.CritChance, true)} ", ImprovementSavableData.RandomModValue, true);
                    break;
                case PotionType.CritDamage:
                    potionPool.Spawn(player.transform.position, $"{GetLocalize(PotionType.CritDamage, true)} ", ImprovementSavableData.RandomModValue, true);
                    break;
                case PotionType.DodgeChance:
                    potionPool.Spawn(player.transform.position, $"{GetLocalize(PotionType.DodgeChance, true)} ", ImprovementSavableData.RandomModValue, true);
                    break;
                case PotionType.Health:
                    var value = Mathf.Round((ImprovementSavableData.SumPercent / 100f) * 100f);
                    // Zero or a negative value takes the damage branch; -10 becomes a damage
                    // amount of 10.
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
                    
                    potionPool.Spawn(player.transform.position, $"{GetLocalize(PotionType.Health, true)} ", ImprovementSavableData.RandomModValue, true);
                    break;
                case PotionType.MaxHealth:
                    potionPool.Spawn(player.transform.position, $"{GetLocalize(PotionType.MaxHealth, true)} ", ImprovementSavableData.RandomModValue, true);
                    break;
            }
        }
    
        public override void Cancel()
        {
            // Nothing to undo if Apply never saved the stats.
            if (stats == null) return;
            
            // Health has no case because Apply added nothing for it; MaxHealth removes only the
            // modifier, not health given through ChangeAt.
            switch (ImprovementSavableData.PotionType)
            {
                case PotionType.Stamina:
                    stats.Stamina.MaxValue.DeleteModifier(multiplyModifier);
                    break;
                case PotionType.AttackSpeed:
                    stats.AttackStats.AttackDuration.DeleteModifier(multiplyModifierAttackSpeed);
                    stats.FirstSkillMinCharge.DeleteModifier(multiplyModifierAttackSpeed);
                    break;
                case PotionType.Damage:
                    stats.Damage.DeleteModifier(multiplyModifier);
                    break;
                case PotionType.MaxHealth:
                    stats.Health.MaxValue.DeleteModifier(sumModifier);
                    break;
                case PotionType.MovementSpeed:
                    stats.Speed.DeleteModifier(multiplyModifier);
                    break;
                case PotionType.CritChance:
                    stats.CritChance.DeleteModifier(sumModifier);
                    break;
                case PotionType.CritDamage:
                    stats.CritMultiplier.DeleteModifier(multiplyModifier);
                    break;
                case PotionType.DodgeChance:
                    stats.DodgePercent.DeleteModifier(sumModifier);
                    break;
            }
        }
        
        /// <summary>
        /// The key is LocalizatonKeyType, then "Em" when isEm is set, then the member name, such as
        /// "DodgeChance".
        /// </summary>
        private string GetLocalize(PotionType type, bool isEm = false)
        {
            var word = isEm ? "Em" : "";
            return Architecture.LocalizationManager.GetText(ImprovementSettings.LocalizatonKeyType + word + type.ToString());
        }

        /// <summary>
        /// Stack count changes are ignored; strength comes only from the saved roll.
        /// </summary>
        protected override void CountChanged()
        {
        }
    }
}
