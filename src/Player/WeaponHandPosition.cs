/*
 * Shifts the weapon hand sideways whenever a primary weapon is equipped, starting with the one
 * already held.
 */
using System;
using UniRx;
using UnityEngine;
using Zenject;

namespace Player
{
    public class WeaponHandPosition : MonoBehaviour
    {
        [SerializeField] private float leftPosition = -0.01f;
        [Inject]
        private PlayerInventory inventory;

        private void Start()
        {
            inventory.OnEquipmentViewChanged
                .Where(x => x.Item2 != null && x.Item2.Equipment != null)
                .Where(x=>x.Item2.Equipment.IsPrimary)
                .Select(x => x.Item2.Equipment)
                .StartWith(inventory.PrimaryWeaponView?.Value.Equipment)
                .Where(x => x != null)
                .Subscribe(x =>
                {
                    var sprite = x.FrontSprite;
                    // A pivot right of the sprite's centre selects leftPosition: a 32 px wide
                    // sprite pivoted at x 20 gives 40 > 32, so x becomes -0.01.
                    var xOffset = sprite.pivot.x * 2 > sprite.rect.width ? leftPosition : 0;

                    transform.localPosition = new Vector3(xOffset, transform.localPosition.y);
                }).AddTo(this);
        }
    }
}
