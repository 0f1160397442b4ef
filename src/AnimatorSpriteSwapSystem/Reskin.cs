using UnityEngine;

namespace AnimatorSpriteSwapSystem
{
    /// <summary>After the animator has set this frame's sprite, puts the skin's sprite of the same name in its place.</summary>
    public class Reskin : MonoBehaviour
    {
        public AnimatorReskin reskinAsset;

        [SerializeField] private SpriteRenderer spriteRenderer;

        private void Awake()
        {
            if (spriteRenderer == null) spriteRenderer = GetComponentInChildren<SpriteRenderer>(true);
        }

        private void LateUpdate()
        {
            // Nothing to swap without a skin, a renderer or a current sprite.
            if (reskinAsset == null || spriteRenderer == null || spriteRenderer.sprite == null) return;

            // When the sprite is already the skin's own, the comparison skips a needless
            // reassignment.
            if (reskinAsset.TryGetSprite(spriteRenderer.sprite.name, out var sprite) && sprite != spriteRenderer.sprite)
            {
                spriteRenderer.sprite = sprite;
            }
        }
    }
}
