/*
 * A player's state for the current run: type, inventory, ultimate, combo, race perks, stats,
 * effects, artifacts, talents and blessings. PlayerStatsData is the only field that can be
 * reassigned. The rest are readonly, but arrays are kept by reference, so their elements can still
 * change.
 */
using System;
using Perks;
using Ultimate;
using UnityEngine;
using Talents;
using Blessings;

namespace Models.Memento
{
    [System.Serializable]
    public class ResettablePlayerData
    {
        public readonly string PlayerType;

        public readonly PlayerInventoryData InventoryData;
        public readonly UltimateManagerData UltimateManagerData;
        public readonly ComboManagerData ComboManagerData;
        public readonly PerkData[] RacePerkManagerData;

        /// <summary>
        /// Not readonly, so the stats can be replaced on an existing record.
        /// </summary>
        public PlayerStatsData PlayerStatsData;
        
        public readonly EffectManagerData EffectManagerData;
        public readonly ArtifactData[] ArtifactManagerData;

        public readonly TalentData[] TalentManagerData;
        public readonly BlessingData[] BlessingData;
        
        public ResettablePlayerData(string playerType, 
            PlayerInventoryData inventoryData, UltimateManagerData ultimateManagerData, ComboManagerData comboManagerData,
            PerkData[] racePerkManagerData, PlayerStatsData playerStatsData, EffectManagerData effectManagerData, 
            ArtifactData[] artifactManagerData, TalentData[] talentManagerData, BlessingData[] blessingData)
        {
            PlayerType = playerType;
            InventoryData = inventoryData;
            UltimateManagerData = ultimateManagerData;
            ComboManagerData = comboManagerData;
            RacePerkManagerData = racePerkManagerData;
            PlayerStatsData = playerStatsData;
            EffectManagerData = effectManagerData;
            ArtifactManagerData = artifactManagerData;
            TalentManagerData = talentManagerData;
            BlessingData = blessingData;
        }
    }
}
