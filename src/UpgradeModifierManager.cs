/*
 * Wires an upgrade-modifier screen. Awake finds its buttons and panels by child name, and reactive
 * properties hold the modifier-selection state. The hierarchy is required: Choice Panel and
 * Description Panel/Description Container must sit under this object, and [NAVIGATION]/Next Button
 * four parents up.
 */
using System.Collections.Generic;
using System.Linq;
using Architecture;
using Managers;
using Models;
using Modifiers;
using ScrObj;
using Sirenix.OdinInspector;
using TMPro;
using UI;
using UniRx;
using Unity.Mathematics;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

public class UpgradeModifierManager : MonoBehaviour
{
    ModifierButton[] modifierButtons;
    UpgradeModifierButton descriptionButton;
    Button buyButton;
    Button cancelButton;
    Button nextButton;
    AudioSource audioSource;
    InfoPanel infoPanel;

    Modifiers.Modifiers.Modifier[] playerModifiers;
    List<string> unavailableModifiers = new List<string>();
    ReactiveProperty<int> settingIndex = new ReactiveProperty<int>();
    readonly ReactiveProperty<int> settingCounter = new ReactiveProperty<int>();
    /// <summary>
    /// Public selection pairing a modifier with a level, so observers are notified when it changes.
    /// </summary>
    public readonly ReactiveProperty<(ModifierData modifier, int level)> SelectedModifier = new ReactiveProperty<(ModifierData modifier, int level)>();
    
    const int maxSettingCounter = 10;
    int lastEffectIndex;
    int lastStateIndex;
    
    GameManager gameManager;
    UIManager uiManager;
    ResourcesManager resourcesManager;
    ModifierFactory modifierFactory;

    [Inject]
    void Init(GameManager gameManager, UIManager uiManager, ResourcesManager resourcesManager, ModifierFactory modifierFactory)
    {
        this.gameManager       = gameManager;
        this.uiManager         = uiManager;
        this.resourcesManager  = resourcesManager;
        this.modifierFactory   = modifierFactory;
    }
    
    void Awake()
    {
        audioSource = GetComponent<AudioSource>();
        // Every child of Choice Panel is read as a ModifierButton; a child without one yields a
        // null entry.
        modifierButtons = transform.Find("Choice Panel").GetChildren().Select(x => x.GetComponent<ModifierButton>()).ToArray();
        // Find returns null for a missing name, so a wrong hierarchy throws here; only Info Panel
        // is optional.
        nextButton = transform.parent.parent.parent.parent.Find("[NAVIGATION]").Find("Next Button").GetComponent<Button>();
        nextButton.interactable = true;
        infoPanel = transform.parent.parent.parent.parent.Find("Info Panel")?.GetComponent<InfoPanel>();
        // Activating and then deactivating lets the panel's Awake and OnEnable run once while it
        // ends hidden.
        infoPanel?.gameObject.SetActive(true);
        infoPanel?.gameObject.SetActive(false);
        infoPanel?.OkButton.gameObject.SetActive(false);
        descriptionButton = transform.Find("Description Panel").Find("Description Container").Find("Description Button").GetComponent<UpgradeModifierButton>();
        buyButton = transform.Find("Description Panel").Find("Description Container").Find("Buy Button").GetComponent<Button>();
        cancelButton = transform.Find("Description Panel").Find("Description Container").Find("Cancel Button").GetComponent<Button>();
    }

    void Start() {}
}
