/*
 * Presents the save slots. On Open it loads the save file, builds one GameData per slot and hands
 * them to the window before showing it. The window's chosen data passes on through OnDataChosen.
 * The last selected data decides whether the Apply2 input may close this window and open the
 * delete-save presenter for the current slot.
 */
using System.Collections.Generic;
using System.Linq;
using Architecture;
using Managers;
using Models.Memento;
using UI.Windows;
using UniRx;
using UnityEngine;
using Zenject;

public class SavesWindowPresenter : WindowPresenter<SavesWindow>
{
    public Subject<GameData> OnDataChosen = new Subject<GameData>();

    [Inject]
    private MenuWindow menuWindow;

    [Inject]
    private DeleteSaveWindowPresenter deleteSaveWindowPresenter;

    private SaveManager saveManager;
    private GameManager gameManager;
    private GameData selectedData;

    public SavesWindowPresenter(Modifiers.WindowInputManager windowInput, SavesWindow window, WindowsManager windowsManager,
        SaveManager saveManager, GameManager gameManager) : base(windowInput, window, windowsManager)
    {
        this.saveManager = saveManager;
        this.gameManager = gameManager;
        window.OnDataChosen.Subscribe(OnDataChosen).AddTo(disposable);
        window.OnDataSelected.Subscribe(data => selectedData = data).AddTo(disposable);
        // An empty slot (no player played in it, as SaveSlotUI tells it) has nothing to delete.
        windowInput.Apply2.Where(x => x && window.gameObject.activeInHierarchy && selectedData?.PermanentGameData.LastPlayerType != null).Subscribe(_ =>
        {
            // The slot is read before Close runs, while the window still holds the current
            // selection.
            var slot = window.GetCurrentSlot();
            Close();
            deleteSaveWindowPresenter.Open(slot);
        }).AddTo(disposable);
    }

    public override void Open()
    {
        var loadedData = saveManager.LoadData();
        window.UpdatePanels(GetGameDatas(loadedData));

        base.Open();
    }

    private List<GameData> GetGameDatas(SaveManager.LoadedData loadedData)
    {
        var resultHelper = new List<GameData>();

        // There are always four slots, numbered 0 to 3, and each slot's position in the list
        // equals its number. With saves only in slots 0 and 2, the result is save 0, empty 1, save
        // 2, empty 3.
        for (int i = 0; i < 4; i++)
        {
            if (loadedData.isDataOk && loadedData.saveData != null &&
                loadedData.saveData.GameData != null)
            {
                // If several saves share a slot, the first one found is used.
                var data = loadedData.saveData?.GameData.FirstOrDefault(x => x != null && x.SaveSlot == i);

                if (data?.ResettableGameData != null && gameManager.IsNeedToDeleteDataForLocation(data.ResettableGameData.CurrentScene))
                {
                    // Resettable progress is cleared on the loaded object itself whenever the game
                    // manager reports that its current scene requires it.
                    data.DeleteResettableData(true);
                }
                
                resultHelper.Add(data ?? GetEmptyData(i));
            }
            else
            {
                resultHelper.Add(GetEmptyData(i));
            }
        }

        return resultHelper;
    }

    private GameData GetEmptyData(int slotId)
    {
        // Placeholder for an unused slot, which starts in BeachLocation and carries the running
        // application version.
        return new GameData(slotId,
            new ResettableGameData(1, 0, 0, "BeachLocation", false, false,
                null, null,
                null, null
            ),
            new PermanentGameData(0, null, 
                -1, false, false, 
                0, null, 
                null, 
                null,
                null, null, 
                null, null,
                null, null,
                new StoryData()), 
            Application.version);
    }
}
