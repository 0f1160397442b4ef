/*
 * Asset holding the animator controller for a weapon trail, which a Weapon references through its
 * Trail property.
 */
using UnityEngine;

namespace ScrObj.PlayerEquipments.DamagingEquipments
{
    [CreateAssetMenu(fileName = "WeaponTrail0", menuName = "PlayerEquipments/Weapon/Trail")] 
    public class WeaponTrail : ScriptableObject
    {
        [SerializeField] public RuntimeAnimatorController animatorController;
    }
}
