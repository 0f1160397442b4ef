/*
 * Keeps this object's SpriteRenderer showing the same sprite as targetGfx, copying it once at
 * Start and again on any frame it differs.
 */
using UnityEngine;
using Zenject;
using UniRx;
using System.Linq;
using DG.Tweening;
using UnityEngine.UI;

namespace Custom
{
    [RequireComponent(typeof(SpriteRenderer))]
    public class ImitatedShadow : MonoBehaviour
    {
        [SerializeField] private SpriteRenderer targetGfx;

        private void Start()
        {
            SpriteRenderer gfx = GetComponent<SpriteRenderer>();
            gfx.sprite = targetGfx.sprite;

            // The Where filter assigns only on frames where the sprites differ. AddTo ends the
            // per-frame check when this object is destroyed.
            Observable.EveryUpdate().Where(_ => targetGfx.sprite != gfx.sprite).Subscribe(_ =>
            {
                gfx.sprite = targetGfx.sprite;
            }).AddTo(this);
        }
    }
}
