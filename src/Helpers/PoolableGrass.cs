using Custom;
using UnityEngine;
using Zenject;

namespace Helpers
{
    /// <summary>A tuft of grass that a GrassGenerator shows while its spot is on screen: placed on a grass point and
    /// given a random look of the spot's settings, which its RandomSpriteAnimation then animates.</summary>
    public class PoolableGrass : MonoBehaviour, IPoolable<Vector3, GrassGenerator.GrassSettings>
    {
        [SerializeField] private SpriteRenderer spriteRenderer;

        [field: SerializeField] public RandomSpriteAnimation RandomSpriteAnimation { get; private set; }

        public void OnSpawned(Vector3 position, GrassGenerator.GrassSettings settings)
        {
            transform.position = position;

            // A null sprite array is treated as empty.
            var sprites = settings.RandomSpriteAnimationSprites ?? new Sprite[0];
            RandomSpriteAnimation.Sprites = sprites;
            // The count is clamped to the array length, so the random index below stays in range.
            RandomSpriteAnimation.SpriteCount = Mathf.Clamp(settings.SpriteCount, 0, sprites.Length);

            // With a count of zero, the renderer keeps whatever sprite it had.
            if (spriteRenderer != null && RandomSpriteAnimation.SpriteCount > 0)
            {
                // The upper bound is exclusive, so the index runs from 0 to SpriteCount − 1.
                spriteRenderer.sprite = sprites[Random.Range(0, RandomSpriteAnimation.SpriteCount)];
            }
        }

        public void OnDespawned()
        {
        }

        public class Pool : MyMonoPool<Vector3, GrassGenerator.GrassSettings, PoolableGrass>
        {
        }
    }
}
