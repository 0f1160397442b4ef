/*
 * Toggles whether the referenced UI selectable accepts interaction.
 */
using UnityEngine;
using UnityEngine.UI;

public class DescriptionSelectable : MonoBehaviour
{
    [SerializeField] private Selectable selectable;

    public void SetInteractable(bool status)
    {
        selectable.interactable = status;
    }
}
