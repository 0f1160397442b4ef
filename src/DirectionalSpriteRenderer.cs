/*
 * Shows the sprite only while the target direction points to the chosen vertical side. For
 * enabledDirection Down, y = -0.5 gives -0.5 × -1 > 0 and enables it, while y = 0 leaves it
 * unchanged.
 */
using System;

using UnityEngine;

public class DirectionalSpriteRenderer : DirectionalTransform
{
    [SerializeField] private SpriteRenderer image;

    [SerializeField, Space] private Direction enabledDirection;

    private enum Direction
    {
        Up = 1,
        Down = -1
    }

    protected override void Change(Vector2 movementDirection)
    {
        if (Math.Abs(movementDirection.y) > float.Epsilon)
            image.enabled = movementDirection.y * (int) enabledDirection > 0;
    }
}
