/*
 * Fills the locker's price text with its base Price whenever enabled, without the adjustments made
 * when a player approaches.
 */
using Architecture;
using UnityEngine;
using TMPro;
using Zenject;

namespace Assets.Scripts.Shop
{
    public class ShopSlotLockerUi : MonoBehaviour
    {
        [SerializeField] private ShopSlotLocker shopSlotLocker;
        [SerializeField] private TextMeshProUGUI price;

        public void OnEnable()
        {
            price.text = shopSlotLocker.Price.ToString();
        }
    }
}
