/*
 * Abstract base for a shop slot. Its current item is exposed through the ShopObject reactive
 * property, which subclasses fill on reroll and lockers observe. Purchased marks a sold slot.
 */
using Managers;
using Custom;
using UniRx;
using UnityEngine;
using Zenject;

namespace Assets.Scripts.Shop
{
    public abstract class ShopSlot : MonoBehaviour
    {
        public bool Purchased;

        public abstract Subject<Transform> OnObjectTaken { get; }
        public ReactiveProperty<ActionedObject> ShopObject { get; protected set; } = new ReactiveProperty<ActionedObject>();

        [SerializeField]
        protected HideWhenEnemiesAround hideWhenEnemiesAround;

        protected AudioManagerFmod audioManager;
        protected PlayersManager playersManager;

        [Inject]
        private void Init(AudioManagerFmod audioManager, PlayersManager playersManager)
        {
            this.audioManager = audioManager;
            this.playersManager = playersManager;
        }

        /// <summary>
        /// Needs ShopObject.Value set and an ISold component somewhere under it, inactive children
        /// included; the price label is then shown at unit scale.
        /// </summary>
        public void SetPrice(ShopSlotPrice slotPrice)
        {
            ShopObject.Value.GetComponentInChildren<ISold>(true).SetPrise(slotPrice);
            slotPrice.gameObject.SetActive(true);
            slotPrice.transform.localScale = Vector3.one;
        }

        public virtual void Reroll()
        {

        }
    }
}
