/*
 * Keeps the SpriteMask's sprite in step with a RandomSpriteAnimation by mapping each CurrentSprite
 * value to the mask sprite that has the same name.
 */
using System.Linq;
using UnityEngine;
using UniRx;

[RequireComponent(typeof(SpriteMask))]
public class RandomSpriteMask : MonoBehaviour
{
    #region SerializeFields

    [SerializeField] private RandomSpriteAnimation spriteAnimation;
    [SerializeField] private Sprite[] maskSprites;

    #endregion

    #region Fields

    private SpriteMask mask;

    #endregion

    #region MonoBehaviour Events

    private void Awake()
    {
        mask = GetComponent<SpriteMask>();
    }

    private void Start()
    {
        // The ReactiveProperty emits its current value on subscribe. First throws when no mask
        // sprite has that name, and CurrentSprite is only created in the animation's Awake when
        // its spriteRenderer is set.
        spriteAnimation.CurrentSprite
            .Select(x => maskSprites.First(sprite => sprite.name == x.name))
            .Subscribe(sprite =>
            {
                mask.sprite = sprite;
            })
            .AddTo(this);
    }

    #endregion
}
