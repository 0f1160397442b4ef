/*
 * Gathers the interactive UI components under this object once, in Awake, and switches them all on
 * or off together, so the whole panel can be locked or unlocked with one call. Components added to
 * the hierarchy after Awake are not in the lists.
 */
using Equipment;
using System.Collections.Generic;
using UI.PopUp;
using Custom;
using System.Linq;
using UnityEngine;
using Zenject;

public class UIInteractionController : MonoBehaviour
{
    private List<PopUpOpener> popUpOpeners = new List<PopUpOpener>();

    private List<EquipInfoUi> equipInfoUis = new List<EquipInfoUi>();

    private List<UIEquipmentElement> equipElements = new List<UIEquipmentElement>();

    private List<UISelectionImage> images = new List<UISelectionImage>();

    private List<DescriptionSelectable> descirptions = new List<DescriptionSelectable>();

    private List<SelectionSounds> selectionSounds = new List<SelectionSounds>();

    public List<PopUpOpener> PopUpOpeners => popUpOpeners;
    public List<EquipInfoUi> EquipInfoUis => equipInfoUis;
    private void Awake()
    {
        equipElements = GetComponentsInChildren<UIEquipmentElement>().ToList();
        descirptions = GetComponentsInChildren<DescriptionSelectable>().ToList();
        images = GetComponentsInChildren<UISelectionImage>().ToList();
        selectionSounds = GetComponentsInChildren<SelectionSounds>().ToList();
        popUpOpeners = GetComponentsInChildren<PopUpOpener>().ToList();
        // Passing true includes inactive objects, which matters because DisableInteraction
        // deactivates these GameObjects.
        equipInfoUis = GetComponentsInChildren<EquipInfoUi>(true).ToList();
        // The panel starts locked until something calls EnableInteraction.
        DisableInteraction();
    }
    public void EnableInteraction()
    {
        popUpOpeners.ForEach(opener =>
        {
            opener.Enabled = true;
        });
        equipElements.ForEach(equipElement =>
        {
            equipElement.enabled = true; 
        });
        // Only the component is re-enabled here; a GameObject hidden by DisableInteraction stays
        // inactive.
        equipInfoUis.ForEach(equipInfoUi =>
        {
            equipInfoUi.enabled = true;
        });
        descirptions.ForEach(s =>
        {
            s.SetInteractable(true);
        });
        images.ForEach(selectable =>
        {
            selectable.enabled = true;
        });
        selectionSounds.ForEach(selectable =>
        {
            selectable.enabled = true;
        });
    }
    public void DisableInteraction()
    {
        popUpOpeners.ForEach(opener =>
        {
            // Open pop-ups are closed before their openers are disabled, so none stays on screen
            // while locked.
            opener.Close(); 
            opener.Enabled = false;
        });
        equipElements.ForEach(equipElement =>
        { 
            equipElement.enabled = false;
        });
        // A destroyed Unity object compares equal to null, so destroyed entries are skipped here
        // and in the image and sound loops below.
        descirptions.Where(x => x != null).ForEach(s =>
        {
            s.SetInteractable(false);
        });  
        equipInfoUis.ForEach(equipInfo =>
        {
            equipInfo.gameObject.SetActive(false); 
            equipInfo.enabled = false;
        });
        images.ForEach(selectable =>
        {
            if (selectable != null)
            {
                selectable.enabled = false;
            }
        });
        selectionSounds.ForEach(selectable =>
        {
            if (selectable != null)
            {
                selectable.enabled = false;
            }
        });
    }
}
