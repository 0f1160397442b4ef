/*
 * Sets up the artifact choice screen. Injection supplies the game, UI and resources managers and a
 * buff factory. Awake finds the choice buttons, the navigation and info panels and the description
 * controls by fixed child names, and hides the refresh button. It then clears the description
 * buttons container and collects the names of the artifact and buff key enums as strings. Start
 * does nothing, so all of the setup happens in Awake.
 */
using Factories;
using Architecture;
using System.Collections.Generic;
using System;
using System.Linq;
using Managers;
using Models;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

public class ChooseArtifactManager : MonoBehaviour
{
    private ReactiveProperty<int> settingIndex = new ReactiveProperty<int>();
    private readonly ReactiveProperty<int> settingCounter = new ReactiveProperty<int>();
    [SerializeField]
    private DescriptionBuffButton descriptionBuffButtonPrefab;
    private const int maxSettingCounter = 5;
    /// <summary>
    /// Holds the chosen artifact together with an index, so observers get both in one value.
    /// </summary>
    public readonly ReactiveProperty<(ArtifactOld Artifact, int index)> SelectedArtifact = new ReactiveProperty<(ArtifactOld, int)>();
    private ArtifactButton[] artifactsButtons;
    private Transform descriptionContainer;
    private Button refreshButton;
    private Button nextButton;
    private AudioSource audioSource;
    private InfoPanel infoPanel;
    private Button buyButton;
    private Button cancelButton;
    private GameManager gameManager;
    private UIManager uiManager;
    private ResourcesManager resourcesManager;
    private int lastArtifactIndex;
    private BuffFactory buffFactory;


    private ReactiveCollection<string> unavailableArtifacts = new ReactiveCollection<string>();
    private List<string> artifactItems;
    private List<string> buffs;

    [Inject]
    private void Init(GameManager gameManager, UIManager uiManager, ResourcesManager resourcesManager, BuffFactory buffFactory) {
        this.gameManager = gameManager;
        this.uiManager = uiManager;
        this.resourcesManager = resourcesManager;
        this.buffFactory = buffFactory;
    }

    void Awake() {
        audioSource = GetComponent<AudioSource>();
        // Each child of "Choice Panel" gives one entry, in hierarchy order; a child without an
        // ArtifactButton gives a null entry.
        artifactsButtons = transform.Find("Choice Panel").GetChildren().Select(x => x.GetComponent<ArtifactButton>()).ToArray();
        nextButton = transform.parent.parent.parent.parent.Find("[NAVIGATION]").Find("Next Button").GetComponent<Button>();
        nextButton.interactable = true;
        // The info panel is optional: if it is not found, the null-conditional calls leave
        // infoPanel null and skip the toggles. Turning it on and then off lets Unity run its
        // activation callbacks once while it stays hidden.
        infoPanel = transform.parent.parent.parent.parent.Find("Info Panel")?.GetComponent<InfoPanel>();
        infoPanel?.gameObject.SetActive(true);
        infoPanel?.gameObject.SetActive(false);
        descriptionContainer = transform.Find("Description Panel").Find("Description Container").Find("Description Buttons Container");
        buyButton = transform.Find("Description Panel").Find("Description Container").Find("Buy Button").GetComponent<Button>();
        cancelButton = transform.Find("Description Panel").Find("Description Container").Find("Cancel Button").GetComponent<Button>();
        refreshButton = transform.Find("Title Panel").Find("Title Text").Find("Refresh Button").GetComponent<Button>();
        refreshButton.gameObject.SetActive(false);
        // Destroy takes effect at the end of the frame, so the removed children still count as
        // children until then.
        descriptionContainer.GetChildren().ForEach(x => {
            Destroy(x.gameObject);
        });
        // Enum.GetNames returns the names in ascending order of their underlying values.
        artifactItems = Enum.GetNames(typeof(ArtifactKeyStorage)).ToList();
        buffs = Enum.GetNames(typeof(BuffKeyStorage)).ToList();
    }

    void Start() {
    }
}
