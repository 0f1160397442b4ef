/*
 * Points an attack point around the z axis using a serialized list of angles, negated when the
 * graphics are flipped. BeginRotation resets to the first angle, and each UpdateRotation moves to
 * the next one. UpdateRotation therefore needs BeginRotation first and must not be called more
 * times than there are angles after the first.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Playables;
using UnityEngine.Rendering;
using UnityEngine.UI;

namespace Custom
{
    public class MoveAttackPoint : MonoBehaviour
    {
        [SerializeField] Transform gfx;
        [SerializeField] Transform attackPoint;
        [SerializeField] float[] rotations;

        private int rotationIndex;

        public void BeginRotation()
        {
            rotationIndex = 0;
            // Only a localScale.x of exactly -1 flips the angle. For example, 45 becomes -45, and
            // a scale of -0.5 keeps 45.
            float newRotation = gfx.localScale.x == -1 ? -rotations[rotationIndex] : rotations[rotationIndex];
            attackPoint.transform.rotation = Quaternion.Euler(new Vector3(0, 0, newRotation));
            // Turning the object off and on again re-runs its OnDisable and OnEnable each time the
            // angle changes.
            attackPoint.gameObject.SetActive(false);
            attackPoint.gameObject.SetActive(true);
        }
        public void UpdateRotation()
        {
            // The index is advanced before it is read, so the first call uses rotations[1].
            rotationIndex++;
            float newRotation = gfx.localScale.x == -1 ? -rotations[rotationIndex] : rotations[rotationIndex];
            attackPoint.transform.rotation = Quaternion.Euler(new Vector3(0, 0, newRotation));
            attackPoint.gameObject.SetActive(false);
            attackPoint.gameObject.SetActive(true);
        }
    }
}
