/*
 * Shows or hides a group of canvases at once through CanvasGroup alpha.
 */
using UnityEngine;

public class UIHider : MonoBehaviour
{
    [SerializeField]
    private CanvasGroup[] canvasGroups;

    /// <summary>
    /// Only alpha changes (1 or 0). Interactable and raycast settings are left as they were.
    /// </summary>
    public void EnableCanvas(bool status) => canvasGroups.ForEach(x => x.alpha = status ? 1 : 0);
}
