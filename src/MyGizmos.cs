using UnityEngine;

/// <summary>
/// Because this class is named Debug, Debug.Log elsewhere resolves here and reaches
/// UnityEngine.Debug through inheritance.
/// </summary>
public class Debug : UnityEngine.Debug
{
    /// <summary>
    /// Draws in the XY plane around position; with 4 segments the step is 90 degrees, giving a
    /// square through (r,0), (0,r), (-r,0), (0,-r).
    /// </summary>
    public static void DrawCircle(Vector3 position, float radius, int segments, Color color)
    {
        // If either radius or number of segments are less or equal to 0, skip drawing
        if (radius <= 0.0f || segments <= 0)
        {
            return;
        }
    
        // Single segment of the circle covers (360 / number of segments) degrees
        float angleStep = (360.0f / segments);
    
        // Result is multiplied by Mathf.Deg2Rad constant which transforms degrees to radians
        // which are required by Unity's Mathf class trigonometry methods
        angleStep *= Mathf.Deg2Rad;
    
        // lineStart and lineEnd variables are declared outside of the following for loop
        // to prevent their reinstantiation in each iteration 
        Vector3 lineStart = Vector3.zero;
        Vector3 lineEnd = Vector3.zero;
    
        // The last segment ends at angle 2π, so the outline closes on its first point.
        for (int i = 0; i < segments; i++)
        {
            // Line start is defined as starting angle of the current segment (i)
            lineStart.x = Mathf.Cos(angleStep * i);
            lineStart.y = Mathf.Sin(angleStep * i);

            // Line end is defined by the angle of the next segment (i+1)
            lineEnd.x = Mathf.Cos(angleStep * (i + 1));
            lineEnd.y = Mathf.Sin(angleStep * (i + 1));

            // Results are multiplied so they match the desired radius
            lineStart *= radius;
            lineEnd *= radius;

            // Results are offset by the desired position/origin 
            lineStart += position;
            lineEnd += position;

            // Points are connected using DrawLine method and using the passed color
            Debug.DrawLine(lineStart, lineEnd, color);
        }
    }
}
