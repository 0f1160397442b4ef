/*
 * Builds a fixed set of save slot panels once in Awake, one per SaveManager.MaxSaveSlots. It
 * forwards each panel's choose and select events through OnDataChosen and OnDataSelected. The
 * panel selected last is remembered, and GetCurrentSlot and Apply act on it. Opening focuses the
 * first panel's button, and closing clears every panel's selection highlight. UpdatePanels fills
 * the panels with game data by position.
 */
using Architecture;
using Models.Memento;
using System.Collections.Generic;
using System.Linq;
using UI.Windows;
using UniRx;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.EventSystems;
using Zenject;

public class SavesWindow : Window
{
    [SerializeField] private SaveSlotUI slotUI;
    [SerializeField] private Transform slotsParent;

    public Subject<GameData> OnDataChosen = new Subject<GameData>();
    public Subject<GameData> OnDataSelected = new Subject<GameData>();
    public Subject<Unit> OnBack = new Subject<Unit>();

    private List<SaveSlotUI> slotPanels = new List<SaveSlotUI>();

    private IInstantiator instantiator;

    private SaveSlotUI selectedSlot;

    protected override Models.FmodAudioData WindowOpenSound => null;
    protected override Models.FmodAudioData WindowCloseSound => new Models.FmodAudioData("UI/Main_menu/Button_esc", transform);

    [Inject]
    private void Init(IInstantiator instantiator)
    {
        this.instantiator = instantiator;
    }

    public override void Awake()
    {
        base.Awake();

        for (int i = 0; i < SaveManager.MaxSaveSlots; i++)
        {
            var slot = instantiator.InstantiatePrefabForComponent<SaveSlotUI>(slotUI, slotsParent);
            slot.OnChooseData.Subscribe(OnDataChosen).AddTo(this);
            slot.OnSelectData.Subscribe(data =>
            {
                // Selecting a slot with null data clears the remembered slot, so Apply then does
                // nothing and GetCurrentSlot returns -1.
                selectedSlot = data == null ? null : slot;
                OnDataSelected.OnNext(data);
            }).AddTo(this);
            slotPanels.Add(slot);
        }
    }

    public override void Open()
    {
        base.Open();
        EventSystem.current.SetSelectedGameObject(slotPanels.First().Button.gameObject);
    }

    public override void Close()
    {
        base.Close();
        slotPanels.ForEach(X => X.transform.GetComponentInChildren<UISelectionImage>().Deselect());
    }

    public void UpdatePanels(List<GameData> data)
    {
        // data must hold at least one entry per panel, since panel i takes data[i]; any extra
        // entries are ignored.
        for (int i = 0; i < slotPanels.Count; i++)
        {
            slotPanels[i].GetComponent<SaveSlotUI>().SetGameData(data[i]);
        }
    }

    public int GetCurrentSlot()
    {
        if (selectedSlot != null)
        {
            return selectedSlot.SlotId;
        }
        else
        {
            return -1;
        }
    }

    public override void Apply()
    {
        if (selectedSlot == null)
        {
            return;
        }

        base.Apply();
        // Invokes the selected slot's onClick, the same handlers a pointer click on that button
        // runs.
        selectedSlot.Button.onClick.Invoke();
    }
}
