/*
 * Caches this object's PolygonCollider2D in Awake and exposes it as Shape.
 */
using UnityEngine;

public class BoundingShapeContainer : MonoBehaviour
{
    public PolygonCollider2D Shape { get; private set; }
    
    private void Awake()
    {
        Shape = GetComponent<PolygonCollider2D>();
    }
}
