using Managers;
using UnityEngine;
using UnityEngine.UI;

namespace Equipment
{
    // One cell of the equipment panel (a hand, the ultimate): it shows an icon for the current player's inventory.
    public abstract class UIEquipmentElement : MonoBehaviour
    {
        [SerializeField] protected Image image;

        protected PlayerStateBehaviour player;
        protected PlayerInventory playerInventory;

        /// <summary>
        /// A null player or the same player again is ignored, so InitElement runs once per distinct
        /// player and never stacks a second set of subscriptions.
        /// </summary>
        public void SetPlayer(PlayerStateBehaviour player)
        {
            if (player == null || player == this.player) return;

            this.player = player;
            playerInventory = player.Inventory;
            InitElement();
        }

        public abstract void InitElement();

        public virtual void UpdateElement()
        {
        }

        public virtual void SetImage(Sprite sprite)
        {
            image.sprite = sprite;
            // A null sprite hides the image instead of drawing an empty frame.
            image.enabled = sprite != null;
        }
    }
}
