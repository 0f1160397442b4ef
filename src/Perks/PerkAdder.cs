/*
 * Creates the perk named by a serialized type reference and attaches it to the player equipment
 * view on the same object. The factory is injected through the Inject method, and Start then
 * builds the perk using the equipment's name.
 */
using Communicate;
using Factories;
using UnityEngine;
using UniRx;
using Zenject;
using TypeReferences;

namespace Perks
{
    [RequireComponent(typeof(PlayerEquipmentView))]
    public class PerkAdder : MonoBehaviour
    {
        /// <summary>
        /// The Inherits attribute limits the inspector's type picker to subclasses of the generic
        /// Perk base.
        /// </summary>
        [SerializeField, Inherits(typeof(Perk<,>))]
        private TypeReference perk;

        private PerkFactory perkFactory;

        
        [Inject]
        private void Init(PerkFactory perkFactory)
        {
            this.perkFactory = perkFactory;
        }

        /// <summary>
        /// Start reads the factory field set by injection, so injection must happen before Start
        /// runs.
        /// </summary>
        private void Start()
        {
            // RequireComponent guarantees that this component is present.
            var equipmentView = GetComponent<PlayerEquipmentView>();
            equipmentView.Perk = perkFactory.Create(perk, equipmentView.Equipment.name);
        }
    }
}
