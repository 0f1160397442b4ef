/*
 * Writes the application version into a text label on Start.
 */
using TMPro;
using UnityEngine;


public class VersionView : MonoBehaviour
{
    [SerializeField] 
    private TMP_Text text;

    private void Start()
    {
        text.text = "Version: " + Application.version;
    }
}
