/*
 * Pushes a 2D body away from a point with an impulse that weakens linearly with distance.
 */
using UnityEngine;

public static class MyRigidbody2D
{
    public static void AddExplosionForce(this Rigidbody2D body,
        float explosionForce, Vector3 explosionPosition, float explosionRadius)
    {
        Vector3 dir = body.transform.position - explosionPosition;
        // With radius 10 and distance 4, wearoff is 0.6. Beyond the radius it turns negative.
        float wearoff = 1 - (dir.magnitude / explosionRadius);
        body.AddForce(dir.normalized * explosionForce * wearoff, ForceMode2D.Impulse);
    }
}
