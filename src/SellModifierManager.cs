/*
 * Sets up a screen for selling modifiers. On Awake it finds its buttons and panels by fixed child
 * and ancestor names and hides every choice button. It then deals player modifiers at random into
 * up to three choice slots, each priced at 50 per level. Services arrive through Zenject method
 * injection, and SelectedModifier exposes a (ModifierData, int) pair to observers.
 */
using System.Collections.Generic;
using System.Linq;
using Architecture;
using Custom;
using Managers;
using Models;
using Modifiers.Modifiers;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

public class SellModifierManager : MonoBehaviour
{
    public readonly ReactiveProperty<(ModifierData, int)> SelectedModifier = new ReactiveProperty<(ModifierData, int)>();
    private ModifierButton[] modifierButtons;
    private DescriptionModifierButton descriptionButton;
    private Button sellButton;
    private Button cancelButton;
    private Button nextButton;
    private AudioSource audioSource;
    private InfoPanel infoPanel;
    private Modifier[] playerModifiers = new Modifier[0];
    private int lastEffectIndex;
    private int lastStateIndex;

    private GameManager gameManager;
    private UIManager uiManager;
    private ResourcesManager resourcesManager;
    private ModifierFactory modifierFactory;

    [Inject]
    private void Init(GameManager gameManager, UIManager uiManager, ResourcesManager resourcesManager, ModifierFactory modifierFactory)
    {
        this.gameManager = gameManager;
        this.uiManager = uiManager;
        this.resourcesManager = resourcesManager;
        this.modifierFactory = modifierFactory;
    }
    
    private void Awake()
    {
        audioSource = GetComponent<AudioSource>();
        // The order of the children under Choice Panel decides which slot index maps to which
        // button; slots that stay unfilled remain hidden.
        modifierButtons = transform.Find("Choice Panel").GetChildren().Select(x => x.GetComponent<ModifierButton>()).ToArray();
        modifierButtons.ForEach(x => x.gameObject.SetActive(false));
        // Climbs exactly four parents, so a change in the hierarchy makes Find return null and
        // this line throw.
        nextButton = transform.parent.parent.parent.parent.Find("[NAVIGATION]").Find("Next Button").GetComponent<Button>();
        nextButton.interactable = true;

        infoPanel = transform.parent.parent.parent.parent.Find("Info Panel")?.GetComponent<InfoPanel>();
        // Activating and then deactivating lets Unity run the panel's Awake once while it stays
        // hidden; the ?. makes the panel optional.
        infoPanel?.gameObject.SetActive(true);
        infoPanel?.gameObject.SetActive(false);
        infoPanel?.OkButton.gameObject.SetActive(false);

        descriptionButton = transform.Find("Description Panel").Find("Description Container").Find("Description Button").GetComponent<DescriptionModifierButton>();
        sellButton = transform.Find("Description Panel").Find("Description Container").Find("Sell Button").GetComponent<Button>();
        cancelButton = transform.Find("Description Panel").Find("Description Container").Find("Cancel Button").GetComponent<Button>();
        var indexList = playerModifiers.Enumerated().Select(x => x.Item2).ToList();
        // Each modifier takes a random index, drawn without repeats, from the indices of
        // playerModifiers. With five modifiers the indices form a shuffle, and only the three that
        // land on 0, 1 or 2 get a button.
        playerModifiers.Select(x => (indexList.RemoveAndGet(Random.Range(0, indexList.Count)), x)).Where(x => x.Item1 < 3).ForEach(x =>
        {
            var modifierButton = modifierButtons[x.Item1];
            modifierButton.gameObject.SetActive(true);
            // The price is 50 times the level, so level 3 gives 150.
            modifierButton.SetModifier(x.x.GetModifierData(), 50 * x.x.Level);
        });
    }

    private void Start()
    {
    }

    private List<string> unavailableModifiers = new List<string>();
}
