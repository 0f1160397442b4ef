/*
 * On Awake, replaces the object's PolygonCollider2D with an EdgeCollider2D tracing the same
 * points. If no polygon exists, it adds one first.
 */
using UnityEngine;

public class PolygonToEdgeCollider : MonoBehaviour
{
	#region MonoBehaviour Events

	private void Awake()
	{
		var polygon = GetComponent<PolygonCollider2D>();

		if (polygon == null)
		{
			polygon = gameObject.AddComponent<PolygonCollider2D>();
		}

		var edge = gameObject.AddComponent<EdgeCollider2D>();
		edge.points = polygon.points;
		Destroy(polygon);
	}

	#endregion
}
