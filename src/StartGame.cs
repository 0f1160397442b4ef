/*
 * Starts a new or loaded game once the player picks a save, and offers menu open and close calls
 * that hand the menu window to the window manager. Start announces the game start and hides the
 * loading text, then waits for the saves window to emit chosen data. On that choice it stores the
 * save slot, fades the screen in, stops all music, starts the game with the data, shows the
 * loading text and loads a scene. A one-shot scene-loaded handler then disables the camera
 * captured at start.
 */
using System;
using UI.Windows;
using UniRx;
using UnityEngine;
using DG.Tweening;
using Managers;
using Architecture;
using UnityEngine.SceneManagement;
using TelraRix;
using Custom;
using TMPro;

public class StartGame : MonoBehaviour
{
    [SerializeField]
    private TextMeshProUGUI loadingText;

    public Subject<Unit> StartGameStream = new Subject<Unit>();

    private Camera camera;
    private GameManager gameManager;
    private SavesWindowPresenter savesWindowPresenter;
    private MenuWindow menuWindow;
    private WindowsManager windowsManager;
    private AudioManagerFmod audioManager;
    private LocationManager locationManager;
    private TransitionsFade transitionsFade;
    private SaveManager saveManager;

    [Zenject.Inject]
    private void Init(GameManager gameManager, SavesWindowPresenter savesWindowPresenter,
        MenuWindow menuWindow, WindowsManager windowsManager,
        AudioManagerFmod audioManager, LocationManager locationManager, TransitionsFade transitionsFade,
        SaveManager saveManager)
    {
        this.gameManager = gameManager;
        this.savesWindowPresenter = savesWindowPresenter;
        this.menuWindow = menuWindow;
        this.windowsManager = windowsManager;
        this.audioManager = audioManager;
        this.locationManager = locationManager;
        this.transitionsFade = transitionsFade;
        this.saveManager = saveManager;
    }

    private void Start()
    {
        EventManager.SendGameStart();

        camera = Camera.main;
        loadingText.enabled = false;

        // First() reacts only to the first chosen save, and AddTo disposes the subscription
        // together with this object.
        savesWindowPresenter.OnDataChosen.First().Subscribe(x =>
        {
            saveManager.SaveSlot = x.SaveSlot;

            transitionsFade.FadeIn().OnComplete(() =>
            {
                audioManager.StopAllMusic();
                gameManager.StartGame(x);

                loadingText.enabled = true;
                // The saved scene is resumed only when resettable data exists and its scene is a
                // base location; otherwise that data is deleted and play starts over in the beach
                // scene.
                if (x.ResettableGameData != null && locationManager.LocationIsBase(x.ResettableGameData.CurrentScene))
                {
                    locationManager.RestartTo(x.ResettableGameData.CurrentScene);
                }
                else
                {
                    x.DeleteResettableData();
                    SceneManager.LoadScene("BeachLocation");
                }
                // The handler unsubscribes itself, so it runs only for the first scene load after
                // this point.
                SceneManager.sceneLoaded += OnLoaded;

                locationManager.CurrentGenerationType = "BeachLocation";
            });
        }).AddTo(this);
    }

    public void OpenMenuWindow()
    {
        windowsManager.Open(menuWindow);
    }

    public void HideMenuWindow()
    {
        windowsManager.Close(menuWindow);
    }

    private void OnLoaded(Scene scene, LoadSceneMode mode)
    {
        // The Unity object check skips a camera that is missing or already destroyed.
        if (camera)
            camera.enabled = false;

        SceneManager.sceneLoaded -= OnLoaded;
    }
}
