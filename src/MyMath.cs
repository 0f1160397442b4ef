/*
 * Sine easing curves over a 0 to 1 input, and a clamp toward a target chosen by a sign.
 */
using UnityEngine;

public static class MyMath
{
    public static float EaseInSine(float x) {
        return 1 - Mathf.Cos((x * Mathf.PI) / 2);
    }
    
    public static float EaseOutSine(float x) {
        return Mathf.Sin((x * Mathf.PI) / 2);
    }

    public static float SignedClamp(float value, float sign, float targetValue)
    {
        if (sign > 0)
        {
            // A positive sign returns the smaller of value and targetValue. Zero or a negative
            // sign returns the larger.
            return Mathf.Min(value, value, targetValue);
        }
        
        return Mathf.Max(value, targetValue, value);
    }
}
