/*
 * Keeps a row of artifact icons for the current player. The row is split between a visible strip
 * capped at shovedPanelLength and an overflow panel that the show-more button reveals. InitPanel
 * clears both panels and feeds the player's improvements through AddArtifact. AddArtifact reuses
 * or creates an icon with CreateArtifact and, once the strip overflows, moves its first child into
 * the hidden panel and rewires controller navigation. artifactsList is the shared record of icons
 * that RemoveArtifact, SetAlpha and SetInteractable work on. SwichHidenPanel toggles the overflow
 * container, the button navigation and the localized texts.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Architecture;
using Lean.Localization;
using Managers;
using Sirenix.OdinInspector;
using UI.Custom;
using UI.PopUp;
using UnityEngine;
using UnityEngine.UI;

public class ArtifactPanel : MonoBehaviour
{
    [SerializeField]
    private ArtifactImage artifactImagePrefab;
    [SerializeField]
    private List<ArtifactImage> artifactsList = new List<ArtifactImage>();

    //selectable
    [SerializeField]
    private Selectable progressSelectable;
    [SerializeField]
    private Selectable primaryHandSelectable;

    [SerializeField]
    private int shovedPanelLength;

    [SerializeField]
    private RectTransform shovedArtifactsPanel;

    [SerializeField]
    private RectTransform hidenContainer;

    [SerializeField]
    private RectTransform hidenArtifactsPanel;

    [SerializeField]
    private RectTransform showMoreButtonContainer;

    [SerializeField]
    private Button showMoreButton;

    [SerializeField]
    private TMPro.TMP_Text hint;

    [SerializeField]
    private TMPro.TMP_Text popup;

    public Button ShowMoreButton => showMoreButton;

    [LeanTranslationName]
    public string LocalizatonHintOpen;
    [LeanTranslationName]
    public string LocalizatonHintClose;
    [LeanTranslationName]
    public string LocalizatonPopupShowMore;
    [LeanTranslationName]
    public string LocalizatonPopupCollapse;

    private PlayersManager playersManager;
    private Zenject.DiContainer container;

    private bool isShowHiden;

    private ArtifactImage lastArtifactImage;

    private float originalAlpha;

    private ResourcesManager resourcesManager => playersManager.Player.ResourcesManager;

    [Zenject.Inject]
    private void Init(PlayersManager playersManager, Zenject.DiContainer container)
    {
        this.playersManager = playersManager;
        this.container = container;
    }

    public void SetAlpha(bool isAlphed)
    {
        // RGB is kept; when isAlphed each image takes its own Alpha value, otherwise it becomes
        // fully opaque.
        artifactsList.ForEach(x => x.Image.color = isAlphed ? new Color(x.Image.color.r, x.Image.color.g, x.Image.color.b, x.Alpha) : new Color(x.Image.color.r, x.Image.color.g, x.Image.color.b, 1));
    }

    public void AddArtifact(IArtifact artifact)
    {
        // Artifacts carrying a random or positive change-value buff are never shown; InitPanel
        // applies the same filter.
        if (artifact.Buffs.Any(b => b is Buffs.RandomChangeValueBuff || b is Buffs.PositiveChangeValueBuff))
        {
            return;
        }

        // CreateArtifact returns the existing icon when one already has this ResourceId as its
        // name, so a duplicate only refreshes the count; the Contains check keeps artifactsList
        // free of repeats.
        var artifactImage = CreateArtifact(artifact, shovedArtifactsPanel);

        if (!artifactsList.Contains(artifactImage))
        {
            artifactsList.Add(artifactImage);
        }
        
        if (lastArtifactImage != null)
        {
            // lastArtifactImage is only set while null (see the end of this method), so this
            // clears the right navigation of the first icon added, on every later add.
            lastArtifactImage.GetComponent<CustomSelectable>().RightSelectable = null;       
        }

        // Example: with shovedPanelLength 5, the sixth icon makes childCount 6, so the oldest
        // child moves to the hidden panel. A reused icon is reparented as the strip's last child,
        // so one that had been hidden returns to the end of the strip.
        if (shovedArtifactsPanel.childCount > shovedPanelLength)
        {
            showMoreButtonContainer.gameObject.SetActive(true);

            var element = shovedArtifactsPanel.GetChild(0);
            element.transform.SetParent(hidenArtifactsPanel);
            // A hidden icon no longer leads down to the progress selectable.
            element.GetComponent<CustomSelectable>().DownSelectable = null;

            // The last hidden icon's right navigation wraps to the first hidden icon.
            hidenArtifactsPanel.GetChild(hidenArtifactsPanel.childCount - 1).GetComponent<CustomSelectable>().RightSelectable = hidenArtifactsPanel.GetChild(0).GetComponent<Selectable>();

            var nav = ShowMoreButton.navigation;
            // The button's left navigation follows the strip's new first child.
            nav.selectOnLeft = shovedArtifactsPanel.GetChild(0).GetComponent<Selectable>();
            showMoreButton.navigation = nav;
        }
        else
        {
            // Without overflow, the first strip icon leads right to the primary hand.
            shovedArtifactsPanel.GetChild(0).GetComponent<CustomSelectable>().RightSelectable = primaryHandSelectable;
        }


        if (lastArtifactImage == null)
        {
            lastArtifactImage = artifactImage;
        }
    }

    public void RemoveArtifact(IArtifact artifact)
    {
        // Icons are matched by GameObject name, which CreateArtifact sets to the ResourceId; a
        // count above one is decremented, otherwise the icon is removed and destroyed.
        var artifactImage = artifactsList.FirstOrDefault(x => x.name == artifact.ResourceId);
        if (artifactImage != null)
        {
            if (artifactImage.Count.Value > 1)
            {
                artifactImage.Count.Value--;
            }
            else
            {
                artifactsList.Remove(artifactImage);
                Destroy(artifactImage.gameObject);
            }
        }
    }

    public void InitPanel()
    {
        ClearPanels();
        // Distinct collapses repeated improvements; CreateArtifact still counts every copy with
        // the same ResourceId for the icon's Count.
        var artifacts = playersManager.Player.ArtifactManager.Improvements.Where(improvement => !improvement.Buffs.Any(b => b is Buffs.RandomChangeValueBuff || b is Buffs.PositiveChangeValueBuff)).Distinct();
        foreach (var artifact in artifacts)
        {
            AddArtifact(artifact);
        }

        // Texts are reset to the closed, show-more state.
        hint.text = LocalizationManager.GetText(LocalizatonHintOpen);
        popup.text = LocalizationManager.GetText(LocalizatonPopupShowMore);
    }

    public void ClearPanels()
    {
        artifactsList.Clear();

        foreach (Transform child in shovedArtifactsPanel.transform)
        {
            Destroy(child.gameObject);
        }
        foreach (Transform child in hidenArtifactsPanel.transform)
        {
            Destroy(child.gameObject);
        }
        // Destroy takes effect only at the end of the frame, so detaching drops childCount to zero
        // at once and AddArtifact's overflow check in the same frame counts only the new icons.
        shovedArtifactsPanel.DetachChildren();
        hidenArtifactsPanel.DetachChildren();
    }
    public void SetInteractable(bool status)
    {
        artifactsList.ForEach(x => x.SetActiveArtifact(status));

        showMoreButton.interactable = status;
        // The button's selection highlight image is enabled or disabled along with its
        // interactability.
        showMoreButton.GetComponent<UISelectionImage>().enabled = status;
    }
    public void SwichHidenPanel()
    {
        hidenContainer.gameObject.SetActive(!isShowHiden);
        // The flag is read back from activeInHierarchy, so it stays false if a parent is inactive.
        isShowHiden = hidenContainer.gameObject.activeInHierarchy;
        if (isShowHiden)
        {
            var nav = ShowMoreButton.navigation;
            if (lastArtifactImage != null)
            {
                // When open, Up from the button goes to the first icon kept in lastArtifactImage;
                // when closed it returns to the progress selectable.
                nav.selectOnUp = lastArtifactImage.GetComponent<Selectable>();
            }

            if (showMoreButton != null)
            {
                showMoreButton.navigation = nav;
            }
        }
        else
        {
            var nav = ShowMoreButton.navigation;
            nav.selectOnUp = progressSelectable;

            if (showMoreButton != null)
            {
                showMoreButton.navigation = nav;
            }
        }

        // Hint and popup texts are chosen from the new state.
        hint.text = LocalizationManager.GetText(isShowHiden ? LocalizatonHintClose : LocalizatonHintOpen );
        popup.text = LocalizationManager.GetText(isShowHiden ? LocalizatonPopupCollapse : LocalizatonPopupShowMore);

    }

    public void CloseHidenPanel()
    {
        // Unlike SwichHidenPanel, this leaves the button navigation and the hint and popup texts
        // as they are.
        hidenContainer.gameObject.SetActive(false);
        isShowHiden = hidenContainer.gameObject.activeInHierarchy;
    }

    public List<PopUpOpener> GetPopUpOpeners()
    {
        // The explicit cast throws if an icon's DescriptionPopUpOpenerItem is not a PopUpOpener.
        return artifactsList.Select(x => (PopUpOpener)x.DescriptionPopUpOpenerItem).ToList();
    }

    private ArtifactImage CreateArtifact(IArtifact artifact, RectTransform parent)
    {
        var description = string.Empty;

        // Example: three improvements sharing this ResourceId give a count of 3.
        var count = playersManager.Player.ArtifactManager.Improvements.Count(x => x.ResourceId == artifact.ResourceId);

        if (artifactsList.Any(x => x.name == artifact.ResourceId))
        {
            var artifactImageCopy = artifactsList.FirstOrDefault(x => x.name == artifact.ResourceId);
            artifactImageCopy.Count.Value = count;
            artifactImageCopy.transform.SetParent(parent);

            return artifactImageCopy;
        }

        // The description joins every buff's Description, each followed by a space.
        foreach (var buffDescription in artifact.Buffs)
        {
            description += buffDescription.Description + " ";
        }

        // Instantiating through the Zenject container lets the new icon receive its injections.
        var artifactImage = container.InstantiatePrefab(artifactImagePrefab, parent).GetComponent<ArtifactImage>();
        
        artifactImage.name = artifact.ResourceId;
        artifactImage.Description = description;
        artifactImage.Image.sprite = resourcesManager.Artifacts[artifact.ResourceId].Sprite;

        var color = resourcesManager.Artifacts[artifact.ResourceId].Rarity.GetColor();
        // The rarity color is applied with the icon's own Alpha, so a new icon starts in the
        // alphed state.
        color.a = artifactImage.Alpha;
        artifactImage.Image.color = color;

        artifactImage.Name = resourcesManager.Artifacts[artifact.ResourceId].Name;
        artifactImage.Image.SetNativeSize();

        artifactImage.Count.Value = count;
        artifactImage.transform.localScale = Vector3.one;

        var selectable = artifactImage.GetComponent<CustomSelectable>();
        // Both up and down navigation lead to the progress selectable until AddArtifact moves the
        // icon into the hidden panel.
        selectable.DownSelectable = progressSelectable;
        selectable.UpSelectable = progressSelectable;

        return artifactImage;
    }
}
