/*
 * Saved state of one hand slot: its id, the equipment it holds and whether it is enabled, all
 * fixed at construction.
 */
using System;
using UnityEngine;

namespace Models.Memento
{
    [System.Serializable]
    public class HandViewData
    {
        public readonly string Id;
        public readonly EquipmentData EquipmentData;
        public readonly bool IsEnabled;
        
        public HandViewData(string id, EquipmentData equipmentData, bool isEnabled)
        {
            Id = id;
            EquipmentData = equipmentData;
            IsEnabled = isEnabled;
        }
    }
}
