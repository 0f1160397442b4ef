/*
 * Extension methods that replace only the alpha of a UI Graphic's or a SpriteRenderer's color and
 * keep red, green and blue. Color is a struct, so a new one must be assigned back.
 */
using UnityEngine;
using UnityEngine.UI;

public static class MyColor
{
    public static void SetAlpha<T>(this T graphic, float newAlpha) where T : Graphic
    {
        graphic.color = new Color(graphic.color.r, graphic.color.g, graphic.color.b, newAlpha);
    }
    public static void SetAlpha(this SpriteRenderer graphic, float newAlpha)
    {
        graphic.color = new Color(graphic.color.r, graphic.color.g, graphic.color.b, newAlpha);
    }
}
