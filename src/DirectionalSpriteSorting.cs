/*
 * Sets a sprite's sorting order from the direction-table entry nearest the target direction: by
 * default 0 when facing down and -1 when facing up. AddLayer pushes every stored order further
 * from zero and then reapplies the order for a given direction.
 */
using System.Linq;
using UnityEngine;

public class DirectionalSpriteSorting : DirectionalTransform
{
    [System.Serializable]
    public struct DirectionSortingSortingLayer
    {
        public Vector2 movementDirection;
        public int layer;

        public DirectionSortingSortingLayer(Vector2 movementDirection, int layer)
        {
            this.movementDirection = movementDirection;
            this.layer = layer;
        }
    }

    [SerializeField] private SpriteRenderer spriteRenderer;

    [SerializeField, Space]
    private DirectionSortingSortingLayer[] directionLayers =
    {
        new DirectionSortingSortingLayer(Vector2.down, 0),
        new DirectionSortingSortingLayer(Vector2.up, -1)
    };

    protected override void Change(Vector2 movementDirection)
    {
        // Only an exact y of 0 is skipped, so purely horizontal directions keep the previous
        // order.
        if (movementDirection.y != 0) ChangeLayer(movementDirection);
    }

    private void ChangeLayer(Vector2 movementDirection)
    {
        var currentDirection = MyVector.GetNearestVector(movementDirection,
            directionLayers.Select(x => x.movementDirection).ToArray());
        var newLayer = directionLayers.FirstOrDefault(x => x.movementDirection == currentDirection).layer;
        spriteRenderer.sortingOrder = newLayer;
    }

    public void AddLayer(int layer, Vector2 direction)
    {
        // Positive orders grow by layer, and zero or negative ones shrink by it. The defaults {0,
        // -1} with layer 2 become {-2, -3}. Calls add up, since the array itself is changed.
        for (int i = 0; i < directionLayers.Length; i++)
            if (directionLayers[i].layer > 0)
                directionLayers[i].layer += layer;
            else
                directionLayers[i].layer -= layer;

        ChangeLayer(direction);
    }
}
