/*
 * Sets this transform's x and y scale from a ten-entry direction table, reusing
 * DirectionPosition's position field as the scale and keeping z. It jumps to the new scale at
 * once, on every frame where the target direction is not negligible.
 */
using System.Linq;
using UnityEngine;

public class DirectionalScaling : DirectionalTransform
{
    /// <summary>
    /// Scales default to zero, which collapses the object unless the inspector sets them. The 0.01
    /// x components split vertical directions into left- and right-leaning entries that can carry
    /// different scales.
    /// </summary>
    [SerializeField] private DirectionPosition[] directionScales =
    {
        new DirectionPosition(new Vector2(0.01f, 1), Vector2.zero),
        new DirectionPosition(new Vector2(1f, 1f), Vector2.zero),
        new DirectionPosition(new Vector2(1, 0), Vector2.zero),
        new DirectionPosition(new Vector2(1f, -1f), Vector2.zero),
        new DirectionPosition(new Vector2(0.01f, -1), Vector2.zero),
        new DirectionPosition(new Vector2(-0.01f, -1), Vector2.zero),
        new DirectionPosition(new Vector2(-1f, -1f), Vector2.zero),
        new DirectionPosition(new Vector2(-1f, 0), Vector2.zero),
        new DirectionPosition(new Vector2(-1f, 1f), Vector2.zero),
        new DirectionPosition(new Vector2(-0.01f, 1), Vector2.zero)
    };

    protected override void Change(Vector2 movementDirection)
    {
        // Near-zero directions are skipped so the last scale stays.
        if (movementDirection.sqrMagnitude > 0.000000000000001f) Flip(movementDirection);
    }

    private void Flip(Vector2 movementDirection)
    {
        if (directionScales.Length == 0) return;

        var currentDirection = MyVector.GetNearestVector(movementDirection,
            directionScales.Select(x => x.movementDirection).ToArray());
        // If no entry matches, FirstOrDefault gives a zero scale.
        var newScale = directionScales.FirstOrDefault(x => x.movementDirection == currentDirection).position;
        transform.localScale = new Vector3(newScale.x, newScale.y, transform.localScale.z);
    }
}
