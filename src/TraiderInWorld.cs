/*
 * Counts purchases across the ShopSlot children found in Awake and publishes each purchase as
 * TraiderData holding the slot count and the running purchase count.
 */
using Architecture;
using Assets.Scripts.Shop;
using UniRx;
using Zenject;
using System.Linq;
using UnityEngine;

public class TraiderInWorld : MonoBehaviour
{
    private ShopSlot[] slots;
    private int wasBuy;

    [Inject] private GlobalEventManager eventManager;

    private void Awake()
    {
        slots = GetComponentsInChildren<ShopSlot>();
        // The pre-increment makes the first purchase report 1; with three slots, the third
        // purchase reports (3, 3).
        slots.Select(x => x.OnObjectTaken).Merge().Select(_ => new GlobalEventManager.TraiderData(slots.Length, ++wasBuy))
                .Subscribe(data => eventManager.OnBuyAllFromTraider.OnNext(data)).AddTo(this);
    }
}
