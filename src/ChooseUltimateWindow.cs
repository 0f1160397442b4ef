/*
 * Lists ultimates with a buy button and an info panel that shows an ultimate's icon, name and
 * description. Clicking buy pushes the current ActiveUltimate through OnApplyed for other code to
 * act on. Each opening clears slot selection and puts focus on an ultimate element. Closing
 * reactivates every slot and element, forgets ActiveUltimate and starts an asynchronous save
 * through GameManager.
 */
using Architecture;
using System;
using System.Collections.Generic;
using System.Linq;
using UI.Elements;
using UI.Windows;
using UniRx;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Zenject;

public class ChooseUltimateWindow : Window
{
    [SerializeField] private Transform slotsContainer;
    [SerializeField] private UIBlessingSlotElement slotPrefab;
    [SerializeField] private Transform ultimatesContainer;
    [SerializeField] private UIUltimateElement ultimateElement;
    [SerializeField] private Button buyButton;
    [SerializeField] private TMPro.TextMeshProUGUI buttonText;
    [SerializeField] private TMPro.TextMeshProUGUI infoName;
    [SerializeField] private TMPro.TextMeshProUGUI infoText;
    [SerializeField] private Image infoIcon;

    public Subject<UIUltimateElement> OnApplyed = new Subject<UIUltimateElement>();

    private IDisposable disposable;
    private List<UIUltimateElement> elements = new List<UIUltimateElement>();
    private List<UIBlessingSlotElement> slots = new List<UIBlessingSlotElement>();
    private List<WeaponUltimate> ultimateSettings = new List<WeaponUltimate>();

    private GameManager gameManager;

    public UIUltimateElement ActiveUltimate { get; private set; }
    public UIBlessingSlotElement ActiveSlot { get; private set; }

    [Inject]
    private void Init(GameManager gameManager)
    {
        this.gameManager = gameManager;
    }

    public bool IsSlotsSelected { get; private set; }

    public override void Start()
    {
        base.Start();

        // Subscribed in Start, so the button forwards clicks for as long as the window object
        // lives.
        buyButton.onClick.AsObservable().Subscribe(_ =>
        {
            OnApplyed.OnNext(ActiveUltimate);
        }).AddTo(this);
    }

    public override void Close()
    {
        base.Close();

        // Restores every slot and element to active, so the next opening starts from a full set.
        slots.ForEach(slot =>
        {
            slot.SetActive(true);
        });

        elements.ForEach(element => element.SetActive(true));

        ActiveUltimate = null;
        gameManager.SaveAsync(false);
    }

    public override void Open()
    {
        base.Open();
        SelectUltimates();
    }

    public void Init(PlayerStateBehaviour player)
    {
    }

    public void SetPlayer(PlayerStateBehaviour player)
    {
    }

    public void RefreshInfo(WeaponUltimate weaponUltimate)
    {
        infoIcon.sprite = weaponUltimate.Icon;
        infoName.text = weaponUltimate.Name;
        infoText.text = weaponUltimate.Description;
    }

    public void SelectUltimates()
    {
        IsSlotsSelected = false;
        ActiveSlot = null;

        // Automatic navigation lets Unity pick the buy button's neighbours from screen layout
        // rather than from fixed links.
        Navigation navigation = new Navigation
        {
            mode = Navigation.Mode.Automatic,
        };
        buyButton.navigation = navigation;

        // Prefers the element tied to the current ActiveUltimate. If none matches,
        // GetFirstActiveUltimate picks the first element whose IsActive is true.
        var element = elements.FirstOrDefault(element => element.Setting == ActiveUltimate);
        var target = element != null ? element : GetFirstActiveUltimate();

        ActiveUltimate = target;
        ActiveSlot = null;

        UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject(target.gameObject);
    }

    private UIUltimateElement GetFirstActiveUltimate()
    {
        // Returns null when the list is empty or no element is active.
        return elements.FirstOrDefault(element => element.IsActive);
    }
}
