/*
 * Each frame, sets a sprite's sorting order from its local height: y above float.Epsilon uses
 * topOrder, and any other y uses bottomOrder.
 */
using UnityEngine;

public class VerticalPositionSpriteSorting : MonoBehaviour
{
    [SerializeField]
    private SpriteRenderer image;
    [Space]
    [SerializeField]
    private int topOrder;
    [SerializeField]
    private int bottomOrder;

    private void Update()
    {
        Change(transform.localPosition.y);
    }

    private void Change(float positionY)
    {
        image.sortingOrder = positionY > float.Epsilon ? topOrder : bottomOrder;
    }
}
