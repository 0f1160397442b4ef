/*
 * Logging helpers that wrap text in Unity rich-text color tags and prefix it with searchable
 * markers.
 */
using UnityEngine;
using Color = UnityEngine.Color;

public static class MyDebug
{
    /// <summary>
    /// The format takes {0} as the color and {1} as the text. LogRed("hi") logs "_Red__Custom_
    /// &lt;color=red&gt;hi&lt;/color&gt;", while LogCustom adds no color-name prefix and passes its
    /// color string straight into the tag.
    /// </summary>
    private static string colorBase = "_Custom_ <color={0}>{1}</color>";
    
    public static void LogRed(string text)
    {
        Debug.Log(string.Format("_Red_" + colorBase,"red",text));
    }
    public static void LogBlue(string text)
    {
        Debug.Log(string.Format("_Blue_" + colorBase,"blue",text));
    }
    public static void LogGreen(string text)
    {
        Debug.Log(string.Format("_Green_" + colorBase,"green",text));
    }
    public static void LogYellow(string text)
    {
        Debug.Log(string.Format("_Yellow_" + colorBase,"yellow",text));
    }
    public static void LogCyan(string text)
    {
        Debug.Log(string.Format("_Cyan_" + colorBase,"cyan",text));
    }
    public static void LogCustom(string color, string text)
    {
        Debug.Log(string.Format(colorBase,color,text));
    }
}
