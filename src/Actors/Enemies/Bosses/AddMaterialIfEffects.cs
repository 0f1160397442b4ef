/*
 * Keeps an extra tinted material on the sprite renderer in step with the weapon's effect, and
 * refreshes it on every player attack event. The WeaponView is fetched from the same GameObject at
 * injection. Each refresh first strips any copy of the material, then appends it again, tinted
 * with the effect's color, only when the slot has an effect key.
 */
using System.Linq;
using UniRx;
using UnityEngine;
using Zenject;

namespace Actors.Enemies.Bosses
{
    public class AddMaterialIfEffects : MonoBehaviour
    {
        [SerializeField] private Material material;
        [SerializeField] private SpriteRenderer spriteRenderer;
        private WeaponView weapon;
        
        [Inject]
        private void Init(PlayerInputManager playerInputManager)
        {
            weapon = GetComponent<WeaponView>();
            playerInputManager.Attack.Subscribe(_ =>
            {
                UpdateMaterials();
            }).AddTo(this);
        }

        private void UpdateMaterials()
        {
            if (weapon != null && weapon.Slot is { EffectKey: not null })
            {
                DeleteMaterial();
                AddMaterial(weapon.Slot.GetEffect().AssociatedColors.Modifialable);
            }
            else
            {
                DeleteMaterial();
            }
        }

        private void AddMaterial(Color color)
        {
            material.color = color;
            spriteRenderer.materials = spriteRenderer.materials.Append(material).ToArray();
        }

        private void DeleteMaterial()
        {
            // Names are matched with Contains, so Unity's instanced copies, whose names extend the
            // asset name, are removed as well.
            spriteRenderer.materials = spriteRenderer.materials.Where(x => x.name.Contains(material.name) == false).ToArray();
        }
    }
}
