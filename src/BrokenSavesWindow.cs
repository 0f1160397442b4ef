/*
 * Shows or hides this window's game object, holds its continue and cancel buttons, and reports it
 * as open while active in the hierarchy.
 */
using UnityEngine;
using UnityEngine.UI;

public class BrokenSavesWindow : MonoBehaviour
{
    public Button ContinueButton;
    public Button CancelButton;

    public bool IsOpened => gameObject.activeInHierarchy;

    public void Open()
    {
        gameObject.SetActive(true);
    }

    public void Close()
    {
        gameObject.SetActive(false);
    }
}
