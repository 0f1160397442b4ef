/*
 * Vector helpers for dropping or setting z, grid rounding, absolute values, nearest-point search
 * and centroids.
 */
using System;
using System.Linq;
using UnityEngine;

public static class MyVector
{
    public static Vector3 ResetZAxis(this Vector3 vector, float zAxis = 0f)
    {
        vector.z = zAxis;
        return vector;
    }
    
    public static Vector3 ToVector3(this Vector2 vector, float zAxis = 0f)
    {
        return new Vector3(vector.x, vector.y, zAxis);
    }

    public static Vector3 RoundNearest(this Vector3 vector, float step = 1f)
    {
        // Rounds each axis to a multiple of 1/step, with halves away from zero. With step 2, 1.3
        // becomes 2.6, rounds to 3 and gives 1.5. With step 4, 0.125 becomes 0.5, rounds to 1 and
        // gives 0.25.
        return new Vector3(
            (float)Math.Round(vector.x * step, MidpointRounding.AwayFromZero) / step,
            (float)Math.Round(vector.y * step, MidpointRounding.AwayFromZero) / step,
            (float)Math.Round(vector.z * step, MidpointRounding.AwayFromZero) / step);
    }
    
    public static Vector3 Abs(Vector3 vector)
    {
        return new Vector3(Mathf.Abs(vector.x), Mathf.Abs(vector.y), Mathf.Abs(vector.z));
    }

    public static Vector2 ToVector2(this Vector3 vector)
    {
        return new Vector2(vector.x, vector.y);
    }
    public static Vector2 RoundNearest(this Vector2 vector, float step = 1f)
    {
        return new Vector2(
            (float)Math.Round(vector.x * step, MidpointRounding.AwayFromZero) / step,
            (float)Math.Round(vector.y * step, MidpointRounding.AwayFromZero) / step);
    }

    public static Vector2 GetNearestVector(this Vector2 vector, Vector2[] points)
    {
        if (points.Length == 0)
        {
            throw new Exception("points length less or equals 0");
        }
        
        float minDist = float.MaxValue;
        Vector2 closest = points[0];
        foreach (var point in points)
        {
            float dist = Vector2.Distance(point, vector);
            // The strict comparison keeps the earlier point on ties. Starting from float.MaxValue
            // ensures the first point is always taken.
            if (dist < minDist)
            {
                minDist = dist;
                closest = point;
            }
        }

        return closest;
    }
    
    public static Vector2 GetCenter(Vector2[] points)
    {
        // Plain arithmetic mean of x and of y. An empty array throws, because Average has nothing
        // to average.
        return new Vector2(points.Select(x => x.x).AsQueryable().Average(), points.Select(x => x.y).AsQueryable().Average());
    }

    public static Vector2 Abs(Vector2 vector)
    {
        return new Vector2(Mathf.Abs(vector.x), Mathf.Abs(vector.y));
    }
    
    public static Vector2 AbsX(Vector2 vector)
    {
        // Flips only x to its absolute value and keeps y's sign.
        return new Vector2(Mathf.Abs(vector.x), vector.y);
    }
}
