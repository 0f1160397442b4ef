/*
 * A load-menu save-slot button: clicking it selects its slot, starts the game with that slot's
 * data if it has any, and switches to the Laboratory scene, while its child delete button erases
 * that slot's save and has the panel refresh.
 */
using Architecture;
using Models.Memento;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

public class MenuLoadGameButton : MonoBehaviour {
    private GameData gameData;
    private int saveSlot;
    private Button deleteButton;

    private GameManager gameManager;
    private SaveManager saveManager;
    private MenuLoadGamePanel menuLoadGamePanel;

    [Inject]
    private void Init(GameManager gameManager, SaveManager saveManager, MenuLoadGamePanel menuLoadGamePanel) {
        this.gameManager = gameManager;
        this.saveManager = saveManager;
        this.menuLoadGamePanel = menuLoadGamePanel;
    }

    void Start() {
        GetComponent<Button>().OnClickAsObservable().Subscribe(_ => {
            StartGame();
        }).AddTo(this);

        // The delete button must be a direct child named exactly "Delete Button".
        deleteButton = transform.Find("Delete Button").GetComponent<Button>();
        deleteButton.OnClickAsObservable().Subscribe(_ => {
            saveManager.DeleteGameData(saveSlot);
            menuLoadGamePanel.SetSaves();
        }).AddTo(this);
    }

    private void StartGame() {
        saveManager.SaveSlot = saveSlot;
        // An empty slot (null data) still sets the slot and changes scene, just without starting
        // the game.
        if (gameData != null)
            gameManager.StartGame(gameData);
        SceneHelper.ChangeScene("Laboratory");
    }

    /// <summary>
    /// Call before any click, or the slot stays 0 and the data stays null.
    /// </summary>
    public void SetGameData(GameData gameData, int saveSlot) {
        this.gameData = gameData;
        this.saveSlot = saveSlot;
    }
}
