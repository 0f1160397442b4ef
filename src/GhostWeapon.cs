/*
 * Lets callers change the sprite shown by its serialized SpriteRenderer from a passed weapon
 * sprite.
 */
using UnityEngine;
using Zenject;
using Custom;

public class GhostWeapon: MonoBehaviour
{
    [SerializeField] private SpriteRenderer spriteRenderer;
    [SerializeField] private DirectionalSpriteSorting directionalSpriteSorting;
    
    public void SetWeapon(Sprite weapon)
    {
        spriteRenderer.sprite = weapon;
    }
    
    public void SetSorting(Vector2 movementDirection)
    {
    }
}
