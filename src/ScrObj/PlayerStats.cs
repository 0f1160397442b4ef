/*
 * Player stat asset that extends the base Stats with stamina capacity, recovery and action costs,
 * shooting and attack data, stun and defence-breaking values, starting equipment, and colour and
 * description data.
 */
using Models;
using UnityEngine;

namespace ScrObj
{
    [CreateAssetMenu(menuName = "Stats/Player")]
    public class PlayerStats : Stats
    {
        [SerializeField] public float MaxStamina;
        [SerializeField] public float StaminaRechargeCount;
        [SerializeField] public float StaminaDelayTime;
        [SerializeField] public float AttackStaminaCost;
        [SerializeField] public float AttackFromShieldStaminaMultiplier;
        [SerializeField] public float DashStaminaCost;
        [SerializeField] public float BlockStaminaCostMultiplier;
        [SerializeField] public ShootData ShootData;
        [SerializeField] public AttackData AttackData; 
        
        [SerializeField] public float StunForce;
        [SerializeField] public float StunDuration;
        [SerializeField] public float DefenceBreaking;
        
        /// <summary>
        /// Starts as an empty array, so a new asset never holds a null equipment list.
        /// </summary>
        [SerializeField] public PlayerEquipment[] StartEquipments = new PlayerEquipment[0];
        
        [SerializeField] public PlayerEquipmentData EquipmentData;
        
        [SerializeField] public ColorData ColorData;
        [SerializeField] public DescriptionData DescriptionData;
    }
}
