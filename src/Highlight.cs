/*
 * Shows or hides the assigned named button hint on request; UI must be set.
 */
using UnityEngine;

public class Highlight : MonoBehaviour
{
    public ButtonHintWithName UI;

    public void ShowHighlight()
    {
        UI.SetVisible(true);
    }
    
    public void HideHighlight()
    {
        UI.SetVisible(false);
    }
}
