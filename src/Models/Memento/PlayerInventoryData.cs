/*
 * Saved inventory as an array of hand slot states, stored by reference.
 */
using System;
using UnityEngine;

namespace Models.Memento
{
    [System.Serializable]
    public class PlayerInventoryData
    {
        public readonly HandViewData[] HandViewData;

        public PlayerInventoryData(HandViewData[] handViewData)
        {
            HandViewData = handViewData;
        }
    }
}
