/*
 * Asset that lists blessing slots; each entry holds the progress-currency cost to open a slot and
 * whether that slot starts open.
 */
using System.Collections.Generic;
using UnityEngine;

namespace ScrObj
{
    [CreateAssetMenu(fileName = "NewBlessingSlotSettings", menuName = "Settings/BlessingsSlots")]
    public class BlessingSlotsSettings : ScriptableObject
    {
        /// <summary>
        /// field: SerializeField serializes the auto-property's backing field, so entries can be
        /// edited in the inspector but are read-only to code.
        /// </summary>
        [field: SerializeField]
        public List<SlotSettings> SlotSettingses { get; private set; }

        [System.Serializable]
        public struct SlotSettings
        {
            [field: SerializeField]
            [field: Header("Кол-во валюты прогресса, нужное для открытия")]
            public int ProgressCost { get; private set; }

            [field: SerializeField]
            [field: Header("Открыт ли слот по умолчанию")]
            public bool IsOpened { get; private set; }
        }
    }
}
