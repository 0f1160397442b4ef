/*
 * Loops this object's local position, rotation and scale back and forth forever between their
 * starting values and the serialized targets, all sharing one duration and ease. While reset is
 * set, OnValidate copies the current transform into the targets once.
 */
using UnityEngine;
using DG.Tweening;

namespace UI.ProgressMap
{
    public class TweenTransform : MonoBehaviour
    {
        [SerializeField] private float animationTime;
        [SerializeField] private Vector3 position;
        [SerializeField] private Vector3 rotation;
        [SerializeField] private Vector3 scale;
        [SerializeField] private Ease ease;

        [SerializeField] private bool reset = true;

        private Sequence sequence;

        private void Start()
        {
            // Join starts all three tweens together over animationTime. SetLoops(-1, Yoyo) repeats
            // forever, each pass reversing the last. FastBeyond360 lets the rotation go past a
            // full turn.
            sequence = DOTween.Sequence()
                .Join(transform.DOLocalMove(position, animationTime).SetEase(ease))
                .Join(transform.DOLocalRotate(rotation, animationTime, RotateMode.FastBeyond360).SetEase(ease))
                .Join(transform.DOScale(scale, animationTime).SetEase(ease))
                .SetLoops(-1, LoopType.Yoyo);
        }

        private void OnDestroy()
        {
            // The loop never ends by itself, so it is killed along with the object.
            sequence?.Kill();
        }

        private void OnValidate()
        {
            // OnValidate runs on every inspector edit. Clearing reset at the end means defaults
            // are captured only once, and later edits keep their values.
            if (!reset)
                return;
            animationTime = 1f;
            position = transform.localPosition;
            rotation = transform.localRotation.eulerAngles;
            scale = transform.localScale;
            ease = Ease.Linear;
            reset = false;
        }
    }
}
