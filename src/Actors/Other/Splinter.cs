/*
 * Shows one debris fragment that is pushed once with the given force, waits, fades out, and then
 * destroys its own game object.
 */
using DG.Tweening;
using UnityEngine;

namespace Actors.Other
{
    public class Splinter : MonoBehaviour
    {
        [SerializeField] private SpriteRenderer renderer;
        [SerializeField] private Rigidbody2D rigidbody;

        /// <summary>
        /// The velocity is applied as a single AddForce rather than set directly. The object is
        /// destroyed only after delay plus fade time, e.g. 0.5 s plus 1 s.
        /// </summary>
        public void Init(Sprite sprite, Vector2 velocity, float delay, float time)
        {
            renderer.sprite = sprite;
            rigidbody.AddForce(velocity);
            DOTween
                .Sequence()
                .AppendInterval(delay)
                .Append(renderer.DOFade(0f, time))
                .OnComplete(() =>
                    {
                        Destroy(gameObject);
                    });
        }
    }
}
