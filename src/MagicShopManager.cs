/*
 * Sets up the magic shop UI: one ShopButton per child of "Choice Panel", plus the description
 * text, the buy and cancel buttons and the shared Next button. Start wires no reactions, so
 * selecting, buying and cancelling are not handled in this class.
 */
using System.Collections.Generic;
using System.Linq;
using Architecture;
using Effects.Base;
using InsaneScatterbrain;
using Managers;
using Models;
using UniRx;
using UnityEngine;
using UnityEngine.Animations;
using UnityEngine.UI;
using Zenject;

public class MagicShopManager : MonoBehaviour
{
    private ShopButton[] shopButtons;

    /// <summary>
    /// Pairs the chosen effect with its index; before any selection the value is the default (null,
    /// 0).
    /// </summary>
    public readonly ReactiveProperty<(Effect effect, int index)> SelectedEffect = new ReactiveProperty<(Effect effect, int index)>();
    
    private Text descriptionText;
    private Button buyButton;
    private Button cancelButton;
    private AudioSource audioSource;
    
    private GameManager gameManager;
    private UIManager uiManager;
    private ResourcesManager resourcesManager;
    private PlayersManager playersContainer;
    
    private Button nextButton;
    private PlayerStateBehaviour player;
    
    /// <summary>
    /// Starts empty; nothing in this class adds to it.
    /// </summary>
    private List<string> unavailableEffects = new List<string>();
    private EffectFactory effectFactory;

    [Inject]
    private void Init(GameManager gameManager, UIManager uiManager, ResourcesManager resourcesManager, EffectFactory effectFactory)
    {
        this.gameManager = gameManager;
        this.uiManager = uiManager;
        this.resourcesManager = resourcesManager;
        this.effectFactory = effectFactory;
    }

    private void Awake()
    {
        audioSource = GetComponent<AudioSource>();
        
        // Array order follows the children's sibling order under "Choice Panel".
        shopButtons = transform.Find("Choice Panel").GetChildren().Select(x => x.GetComponent<ShopButton>()).ToArray();
        
        nextButton = transform.parent.parent.parent.parent.Find("[NAVIGATION]").Find("Next Button").GetComponent<Button>();
        
        var descriptionContainer = transform.Find("Description Panel").Find("Description Container");
        // The text is taken from a child of "Description Button" and cleared, so the panel opens
        // with an empty description.
        descriptionText = descriptionContainer.Find("Description Button").GetComponentInChildren<Text>();
        descriptionText.text = "";

        buyButton = descriptionContainer.Find("Buy Button").GetComponent<Button>();
        cancelButton = descriptionContainer.Find("Cancel Button").GetComponent<Button>();
        
        // Unlike the other pages, the shop leaves Next enabled, so the player can skip it.
        nextButton.interactable = true;
    }

    private void Start()
    {
    }
}
