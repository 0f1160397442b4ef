/*
 * Maps each modifier slot key to its ModifierSettings in a serializable dictionary that other code
 * can read but not replace.
 */
using Architecture;
using Sirenix.OdinInspector;
using SolidUtilities.SerializableCollections;
using UnityEngine;

namespace ScrObj
{
    [CreateAssetMenu(menuName = "Settings/ModifierSlots", fileName = "NewModifierSlotsSettings")]

    public class ModifiersSlotsSettings : ScriptableObject
    {
        [field: SerializeField]
        public SerializableDictionary<KeyStorages.ModifierSlotKeyStorage, ScrObj.ModifierSettings> Settings { get;
            private set; } 
    }
}
