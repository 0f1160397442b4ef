/*
 * Awake finds the back and front stick images by child name and hides both; SetSticksActive shows
 * or hides the pair together.
 */
using UnityEngine;
using UnityEngine.UI;

public class LeftStick : MonoBehaviour
{
    public Image BackStick { get; private set; }
    public Image FrontStick { get; private set; }

    private void Awake()
    {
        BackStick = transform.Find("Back Stick").GetComponent<Image>();
        FrontStick = transform.Find("Front Stick").GetComponent<Image>();

        SetSticksActive(false);
    }

    public void SetSticksActive(bool isActive)
    {
        BackStick.gameObject.SetActive(isActive);
        FrontStick.gameObject.SetActive(isActive);
    }
}
