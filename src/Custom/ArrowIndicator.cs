/*
 * Shows an arrow graphic while an object carrying PlayerStateBehaviour is inside this object's 2D
 * trigger, and hides it when that object leaves. Each entry resets the arrow to its rest position
 * and turns it to face indicationObject. It then tweens the arrow to the target and back in an
 * endless yoyo loop. The active sequence is held in one field, so entry replaces it and exit kills
 * it.
 */
using DG.Tweening;
using UnityEngine;

namespace Custom
{
    public class ArrowIndicator : MonoBehaviour
    {
        [SerializeField] private GameObject gfx;
        [SerializeField] private float animationTime;
        [SerializeField] private Ease ease;
        [SerializeField] private Transform indicationObject;

        private Sequence sequence;
        private Vector3 startPosition;

        private void Awake()
        {
            // Taken before any tween moves the graphic, so every entry restarts from the same
            // local offset.
            startPosition = gfx.transform.localPosition;
            gfx.SetActive(false);
        }

        private void OnTriggerEnter2D(Collider2D collider)
        {
            collider.gameObject.TryGetComponent<PlayerStateBehaviour>(out var playerStateBehaviour);
            
            if (playerStateBehaviour == null) return;
            
            gfx.transform.localPosition = startPosition;
            
            Vector3 vectorToTarget = indicationObject.position - gfx.transform.position;
            // The angle is measured from the positive x axis in degrees; a target straight above
            // gives 90, one to the left gives 180.
            float angle = Mathf.Atan2(vectorToTarget.y, vectorToTarget.x) * Mathf.Rad2Deg;
            
            gfx.transform.rotation = Quaternion.Euler(new Vector3(0, 0, angle));
            
            gfx.SetActive(true);
            
            // Killing the previous loop stops two tweens from fighting over the position when the
            // player leaves and re-enters quickly.
            sequence?.Kill();
            sequence = DOTween.Sequence()
                              .Append(gfx.transform.DOMove(indicationObject.position, animationTime).SetEase(ease))
                              .SetLoops(-1, LoopType.Yoyo);
        }

        private void OnTriggerExit2D(Collider2D collider)
        {
            collider.gameObject.TryGetComponent<PlayerStateBehaviour>(out var playerStateBehaviour);
            
            if (playerStateBehaviour == null) return;
            
            gfx.SetActive(false);
            
            sequence?.Kill();
        }
    }
}
