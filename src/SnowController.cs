using UnityEngine;

/// <summary>The snow of a location: the weather's strengths that its particles and shaders read each frame.</summary>
public class SnowController : MonoBehaviour
{
    /// <summary>
    /// Range limits these only in the Inspector; code can set values outside 0 to 1.
    /// </summary>
    [Range(0f, 1f)] public float masterIntensity = 1f;
    [Range(0f, 1f)] public float snowIntensity = 1f;
    [Range(0f, 1f)] public float windIntensity;
    [Range(0f, 1f)] public float fogIntensity;
    [Range(0f, 1f)] public float snowLevel;
}
