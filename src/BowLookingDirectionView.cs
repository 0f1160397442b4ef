/*
 * Turns the bow around its holder the way LookingDirectionView does, but uses the bow's own local
 * x offset as the pointer radius. While enabled, it zeroes the bow's offset and suspends
 * DirectionalPositioning, and pins that component's transform at the origin after every rotation.
 * On disable it re-enables that component and puts the bow back.
 */
using UnityEngine;

public class BowLookingDirectionView : LookingDirectionView
{
    [SerializeField] private Transform bowView;

    [SerializeField] private DirectionalPositioning directionalPositioning;

    private Vector3 bowViewPosition;

    private Vector3 directionalPosition;

    protected override void OnEnable()
    {
        var bowLocalPosition = bowView.localPosition;
        // This is read before the bow is zeroed below. A bow at x = 0.5 makes a direction of (1,
        // 0) place this view at (0.5, 0).
        pointerDistance = bowLocalPosition.x;

        directionalPositioning.enabled = false;
        directionalPositioning.transform.localPosition = Vector3.zero;

        bowViewPosition = bowLocalPosition;
        bowView.localPosition = Vector3.zero;

        var directionalTransform = directionalPositioning.transform;
        directionalPosition = directionalTransform.localPosition;
        directionalTransform.localPosition = Vector3.zero;

        // This comes last so that the base Rotate call already uses the new pointerDistance.
        base.OnEnable();
    }

    protected override void Rotate(Vector2 inputPosition)
    {
        base.Rotate(inputPosition);

        // After each base rotation, the positioning transform is pinned at the origin again.
        directionalPositioning.transform.localPosition = Vector3.zero;
    }

    private void OnDisable()
    {
        directionalPositioning.enabled = true;

        // The bow gets its offset back, and the re-enabled DirectionalPositioning runs its
        // OnEnable, which snaps that transform to the offset for the current direction.
        bowView.localPosition = bowViewPosition;
    }
}
