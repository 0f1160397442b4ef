/*
 * Asset holding one StatsBonus, referenced by bonus nodes of the upgrade tree.
 */
using UnityEngine;

namespace ScrObj
{
    [CreateAssetMenu(menuName = "Upgrade Tree/Bonus")]
    public class UpgradeTreeBonus : ScriptableObject
    {
        public StatsBonus statsBonus;
    }
}
