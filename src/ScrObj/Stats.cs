/*
 * Base stat asset for a character: level, health, speed, damage, defence, dodge chance and crit
 * data, set in the inspector and read-only to code.
 */
using UnityEngine;

namespace ScrObj
{
    [CreateAssetMenu(menuName = "Stats/Stats")]
    public class Stats : ScriptableObject
    {
        [field: SerializeField] public int Level { get; private set; }
        [field: SerializeField] public float Health { get; private set; }
        [field: SerializeField] public float Speed { get; private set; }
        [field: SerializeField] public float Damage { get; private set; }
        [field: SerializeField] public float Defence { get; private set; }
        [field: SerializeField] public float DodgeChance { get; private set; }
        [field: SerializeField] public CritData CritData { get; private set; }

        /// <summary>
        /// Turns a zero level into 1 during editor validation; negative levels are left as they
        /// are.
        /// </summary>
        private void OnValidate()
        {
            if (Level == 0)
                Level = 1;
        }
    }
}
