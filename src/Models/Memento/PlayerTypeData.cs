/*
 * Pairs a player type name with its saved talents; the array is kept by reference and both fields
 * are readonly.
 */
using System;
using Talents;
using UnityEngine;

namespace Models.Memento
{
    [System.Serializable]
    public class PlayerTypeData
    {
        public readonly string PlayerType;
        public readonly TalentData[] TalentData;
        
        public PlayerTypeData(string playerType, TalentData[] talentData)
        {
            PlayerType = playerType;
            TalentData = talentData;
        }
    }
}
