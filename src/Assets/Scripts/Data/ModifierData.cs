using System;

namespace Models
{
    /// <summary>
    /// Сохраняемые данные модификатора: эффект, состояние игрока, в котором он срабатывает, уровень, редкость и время создания.
    /// </summary>
    [Serializable]
    public class ModifierData
    {
        public readonly string EffectId;
        public readonly string StateId;
        public readonly int Level;
        public readonly int Rarity;
        public readonly long CreationTime;

        public ModifierData(string effectId, string stateId, int level, int rarity, long creationTime)
        {
            EffectId = effectId;
            StateId = stateId;
            Level = level;
            Rarity = rarity;
            CreationTime = creationTime;
        }
    }
}
