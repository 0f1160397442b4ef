/*
 * Serializable set of stat bonuses that can be summed and printed as a list of positive bonuses.
 */
using System;
using System.Text;

namespace ScrObj
{
    [Serializable]
    public class StatsBonus
    {
        public float DamageBuff;
        public float CritBuff;
        public float DamageEliteBuff;
        public float MoveSpeedBuff;
        public float CritChanceBuff;
        public float AttackSpeedBuff;
        public float MaxHpBuff;
        public float StaminaRegenBuff;
        public float DodgeChanceBuff;
        
        /// <summary>
        /// Adds one line per positive field, so zero and negative bonuses are skipped and an empty
        /// string means no bonus. Most fields are fractions shown as percentages: a DamageBuff of
        /// 0.15 prints "Damage +15%". MaxHpBuff and DodgeChanceBuff are printed without scaling, so
        /// a DodgeChanceBuff of 5 prints "Dodge Chance +5%". Every line, including the last, ends
        /// with a newline.
        /// </summary>
        public override string ToString()
        {
            var stringBuilder = new StringBuilder();
            if (DamageBuff > 0)
                stringBuilder.AppendLine($"Damage +{DamageBuff*100}%");
            if (CritBuff > 0)
                stringBuilder.AppendLine($"Crit +{CritBuff*100}%");
            if (DamageEliteBuff > 0)
                stringBuilder.AppendLine($"Damage Elite +{DamageEliteBuff*100}%");
            if (MoveSpeedBuff > 0)
                stringBuilder.AppendLine($"Move Speed +{MoveSpeedBuff*100}%");
            if (CritChanceBuff > 0)
                stringBuilder.AppendLine($"Crit Chance +{CritChanceBuff*100}%");
            if (AttackSpeedBuff > 0)
                stringBuilder.AppendLine($"Attack Speed +{AttackSpeedBuff*100}%");
            if (MaxHpBuff > 0)
                stringBuilder.AppendLine($"Max HP +{MaxHpBuff} ед");
            if (StaminaRegenBuff > 0)
                stringBuilder.AppendLine($"Stamina Regen +{StaminaRegenBuff*100}%");
            if (DodgeChanceBuff > 0)
                stringBuilder.AppendLine($"Dodge Chance +{DodgeChanceBuff}%");
            
            return stringBuilder.ToString();
        }
        
        /// <summary>
        /// Builds a new instance holding the field-by-field sums and leaves both operands
        /// unchanged. A null operand throws NullReferenceException.
        /// </summary>
        public static StatsBonus operator +(StatsBonus left, StatsBonus right) 
        {
            return new StatsBonus
            {
                DamageBuff = left.DamageBuff + right.DamageBuff,
                CritBuff = left.CritBuff + right.CritBuff,
                DamageEliteBuff = left.DamageEliteBuff + right.DamageEliteBuff,
                MoveSpeedBuff = left.MoveSpeedBuff + right.MoveSpeedBuff,
                CritChanceBuff = left.CritChanceBuff + right.CritChanceBuff,
                AttackSpeedBuff = left.AttackSpeedBuff + right.AttackSpeedBuff,
                MaxHpBuff = left.MaxHpBuff + right.MaxHpBuff,
                StaminaRegenBuff = left.StaminaRegenBuff + right.StaminaRegenBuff,
                DodgeChanceBuff = left.DodgeChanceBuff + right.DodgeChanceBuff
            };
        }
        
    }
}
