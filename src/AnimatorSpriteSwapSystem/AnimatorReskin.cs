using System.Collections.Generic;
using UnityEngine;

namespace AnimatorSpriteSwapSystem
{
    /// <summary>A skin for an animated character: the sprites that stand in for the animation's own sprites of the same
    /// name (the animations are shared, the skins differ).</summary>
    [CreateAssetMenu(fileName = "newAnimatorReskin", menuName = "AnimatorSpriteSwapSystem/AnimatorReskin")]
    public class AnimatorReskin : ScriptableObject
    {
        [SerializeField] private Sprite[] sprites = new Sprite[0];

        private Dictionary<string, Sprite> spritesByName;

        public bool TryGetSprite(string spriteName, out Sprite sprite)
        {
            // The lookup is built on first use and then kept, so changes to sprites made
            // afterwards are not seen. Null entries are skipped, and for duplicate names the last
            // one wins.
            if (spritesByName == null)
            {
                spritesByName = new Dictionary<string, Sprite>();
                foreach (var skinSprite in sprites)
                {
                    if (skinSprite != null) spritesByName[skinSprite.name] = skinSprite;
                }
            }

            return spritesByName.TryGetValue(spriteName, out sprite);
        }
    }
}
