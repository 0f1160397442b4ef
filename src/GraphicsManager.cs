/*
 * Sets global rendering options on load: sprites sort along the Y axis, the frame rate cap is
 * lifted and vsync waits one refresh per frame.
 */
using UnityEngine;
using UnityEngine.Rendering;

class GraphicsManager
{
    static GraphicsManager() => OnLoad();

    [RuntimeInitializeOnLoadMethod]
    static void OnLoad()
    {
        GraphicsSettings.transparencySortMode = TransparencySortMode.CustomAxis;
        GraphicsSettings.transparencySortAxis = new Vector3(0, 1, 0);
        Application.targetFrameRate = -1;
        QualitySettings.vSyncCount = 1;
    }
}
