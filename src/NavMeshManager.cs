/*
 * Bakes a 2D navigation mesh over the rectangle from (0,0) to size. Before baking, it reshapes the
 * polygon and edge colliders on the child object "Clamp". Awake needs that child to carry both
 * colliders.
 */
using UnityEngine;
using UnityEngine.AI;

public class NavMeshManager : MonoBehaviour
{
    private NavMeshSurface2d navMeshSurface;
    private PolygonCollider2D clampCollider;
    private EdgeCollider2D edgeCollider;

    private void Awake()
    {
        navMeshSurface = GetComponent<NavMeshSurface2d>();
        var clampTransform = transform.Find("Clamp");
        clampCollider = clampTransform.GetComponent<PolygonCollider2D>();
        edgeCollider = clampTransform.GetComponent<EdgeCollider2D>();
    }

    public void BuildNavMesh(Vector2Int size)
    {
        SetClamp(size);
        navMeshSurface.BuildNavMesh();
    }

    private void SetClamp(Vector2Int size)
    {
        var topRight = new Vector2(size.x, size.y);
        var topLeft = new Vector2(0, size.y);
        var bottonLeft = Vector2.zero;
        var bottonRight = new Vector2(size.x, 0);
        // A fifth point sits 0.05 below the top-right corner. For example, size (10,8) gives
        // (10,7.95).
        var error = new Vector2(size.x, size.y - 0.05f);
        clampCollider.points = new Vector2[] { topRight, topLeft, bottonLeft, bottonRight, error };
        // The edge collider takes the same outline as the polygon.
        edgeCollider.points = clampCollider.points;
    }
}
