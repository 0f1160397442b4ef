/*
 * Gives the IModifiable on the same object a fresh slot for the configured key, wired to the
 * current player's trigger streams. It then signals that the slot has changed.
 */
using UnityEngine;
using Zenject;
using UniRx;
using Managers;
using ScrObj;

namespace Modifiers 
{
    public class SlotAdder : MonoBehaviour
    {
        [SerializeField] KeyStorages.ModifierSlotKeyStorage key;

        private ModifierSlotFactory modifierSlotFactory;
        private PlayersManager playersManager;

        [Inject]
        private void Init(ModifierSlotFactory modifierSlotFactory, PlayersManager playersManager)
        {
            this.modifierSlotFactory = modifierSlotFactory;
            this.playersManager = playersManager;
        }

        /// <summary>
        /// Relies on Init having set both dependencies beforehand. Creating the slot in Awake puts
        /// it in place before any Start or Update on this object reads modifiable.Slot.
        /// </summary>
        void Awake()
        {
            var mod = GetComponent<IModifiable>();

            mod.Slot = modifierSlotFactory.Create(key, playersManager.Player.TriggersCollection);
            mod.OnSlotChanged.OnNext(Unit.Default);
        }
    }
}
