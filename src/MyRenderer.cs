/*
 * Sets one color on a renderer through a property block, leaving the shared material untouched.
 */
using UnityEngine;

public static class MyRenderer
{
    public static void ChangeColor(this Renderer renderer, Color color , float intensity = 1, int index = 0, string colorName = "_Color" ,MaterialPropertyBlock block = null)
    {
        var prop = block ?? new MaterialPropertyBlock();
        renderer.GetPropertyBlock(prop, index);
        // Intensity scales only RGB, and alpha is forced to 1. A color of (0.5, 0.2, 0) with
        // intensity 2 becomes (1, 0.4, 0, 1).
        prop.SetColor(colorName, new Vector4(color.r * intensity , color.g * intensity, color.b * intensity, 1.0f));
        renderer.SetPropertyBlock(prop, index);
    }
}
