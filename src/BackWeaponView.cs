/*
 * Displays a weapon sprite on a sprite renderer and toggles its visibility without deactivating
 * the GameObject.
 */
using UnityEngine;

public class BackWeaponView : MonoBehaviour
{
    [SerializeField] private SpriteRenderer spriteRenderer;

    public void SetWeapon(Sprite weaponSprite)
    {
        spriteRenderer.sprite = weaponSprite;
    }

    public void SetActive(bool status)
    {
        spriteRenderer.enabled = status;
    }
}
