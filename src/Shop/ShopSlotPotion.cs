/*
 * Shop slot that offers a newly created PositivePotion and reports when the potion is used. Start
 * fills the slot through Reroll. Reroll does nothing once the slot is purchased. Otherwise it
 * replaces the current potion and wires the new one to the slot.
 */
using Assets.Scripts.Shop;
using Custom;
using Plugins.InsaneScatterbrain.MapGraph.DataSets;
using UniRx;
using UnityEngine;
using Zenject;

namespace Shop
{
    public class ShopSlotPotion : ShopSlot
    {
        [SerializeField, Lean.Localization.LeanTranslationName] private string actionHintLocalizedKey;

        public PositivePotion Potion { get; private set; }
        /// <summary>
        /// Created once per slot and kept across rerolls, so listeners that subscribed early stay
        /// attached when the potion changes.
        /// </summary>
        public override Subject<Transform> OnObjectTaken { get; } = new Subject<Transform>();

        private PositivePotion.Factory potionFactory;

        [Inject]
        private void Init(PositivePotion.Factory potionFactory)
        {
            this.potionFactory = potionFactory;
        }

        public void Start() => Reroll();

        public override void Reroll()
        {
            if (Purchased)
                return;

            // Unity's Destroy takes effect at the end of the frame, so the old potion still exists
            // briefly beside the new one.
            if (Potion != null)
                Destroy(Potion.gameObject);

            Potion = potionFactory.Create();
            Potion
                .OnActed
                .Subscribe(x =>
                {
                    // The player's POI stream is notified first, and then OnObjectTaken passes on
                    // the Transform the potion emitted.
                    playersManager.Player.OnPoiApplyed.OnNext(POIKeyStorage.PotionActived.ToString());
                    OnObjectTaken.OnNext(x);
                })
                .AddTo(this);

            Potion.transform.SetParent(transform, false);
            ShopObject.Value = Potion.GetComponent<ActionedObject>();
            Potion.ButtonHintWithName.Key = actionHintLocalizedKey;
            
            // Optional reference; it is refreshed only after the new potion has been parented
            // under this slot.
            if (hideWhenEnemiesAround != null)
                hideWhenEnemiesAround.RefreshFrom(gameObject);
        }
    }
}
