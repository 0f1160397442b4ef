/*
 * Fills the serialized save buttons from the loaded save data when it starts, and again whenever a
 * button calls SetSaves after a delete.
 */
using Models.Memento;
using UnityEngine;
using Architecture;
using Zenject;

public class MenuLoadGamePanel : MonoBehaviour {
    private SaveManager saveManager;
    [SerializeField]
    private MenuLoadGameButton[] saveButtons;

    [Inject]
    private void Init(SaveManager saveManager) {
        this.saveManager = saveManager;
    }

    void Start() {
        SetSaves();
    }

    /// <summary>
    /// With no saved data, four null entries are used instead, so saveButtons needs at least four
    /// elements. Entry i always goes to button i.
    /// </summary>
    public void SetSaves() {
        ((saveManager.LoadData().saveData?.GameData ?? new GameData[4])).Enumerated().ForEach(gameData => {
            saveButtons[gameData.index].GetComponent<MenuLoadGameButton>().SetGameData(gameData.item, gameData.index);
        });
    }
}
