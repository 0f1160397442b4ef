/*
 * Asks the player to confirm leaving the current location, and on cancel reopens the window passed
 * in Data. The window picks its prompt from the location type, the hub flag and whether the
 * current scene's data would be deleted, then focuses the back button. The presenter receives the
 * previous window, the target scene and the hub flag through Data. Confirming either quits the
 * application from the start screen or stops music and restarts to the stored scene. Each call to
 * the presenter's Close unpauses the SFX bus first.
 */
using Architecture;
using Lean.Localization;
using Managers;
using Modifiers;
using System;
using UI.Windows;
using UniRx;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Zenject;

public class ExitWindow : Window
{
    [SerializeReference] private Button backButton;
    [SerializeReference] private TMPro.TextMeshProUGUI askText;
    [SerializeReference, LeanTranslationName] private string nonSavableAskTextKey;
    [SerializeReference, LeanTranslationName] private string savableAskTextKey;
    [SerializeReference, LeanTranslationName] private string askTextKey;
    [SerializeReference, LeanTranslationName] private string hubTextKey;
    public Subject<Unit> OnExit = new Subject<Unit>();
    public Subject<Unit> OnBack = new Subject<Unit>();

    private GameManager gameManager;
    private LocationManager locationManager;

    public bool IsHub;

    [Inject]
    private void Init(GameManager gameManager, LocationManager locationManager)
    {
        this.gameManager = gameManager;
        this.locationManager = locationManager;
    }

    public override void Open()
    {
        base.Open();

        // Checked in order: beach or start-game locations use askTextKey, then a hub uses
        // hubTextKey, then GameManager's check on the current scene chooses between the
        // non-savable and savable keys.
        var locationType = locationManager.CurrentGenerationType;
        if(locationType == "BeachLocation" || locationType == "StartGame")
        {
            askText.text =LocalizationManager.GetText(askTextKey);
        }
        else if(IsHub)
        {
            askText.text = LocalizationManager.GetText(hubTextKey);
        }
        else
        {
            askText.text = LocalizationManager.GetText(gameManager.IsNeedToDeleteDataForLocation(gameManager.CurrentScene) ? nonSavableAskTextKey : savableAskTextKey);
        }

        EventSystem.current.SetSelectedGameObject(backButton.gameObject);
    }

    public override void Apply()
    {
        if (EventSystem.current.currentSelectedGameObject == null)
        {
            return;
        }
        var button = EventSystem.current.currentSelectedGameObject.GetComponent<Button>();
        if (button == null)
        {
            return;
        }
        base.Apply();
        button.onClick.Invoke();
    }

    public void Exit()
    {
        OnExit.OnNext(Unit.Default);
    }

    public void Back()
    {
        OnBack.OnNext(Unit.Default);
    }
}

public class ExitWindowPresenter : DataWindowPresenter<ExitWindow, ExitWindowPresenter.Data>
{
    private Window previousWindow;
    private string sceneToRestart;

    public ExitWindowPresenter(WindowInputManager windowInput, ExitWindow window, WindowsManager windowsManager, AudioManagerFmod audioManager, LocationManager locationManager) : base(windowInput, window, windowsManager)
    {
        // Disposes whatever the base constructor registered, so only the handlers below stay
        // active.
        disposable.Clear();

        window.OnExit.Subscribe(_ =>
        {
            // In the StartGame location, confirming quits the application and skips the music stop
            // and the restart.
            if(locationManager.CurrentGenerationType == "StartGame")
            {
                Application.Quit();
                return;
            }
            audioManager.StopAllMusic(false);
            Close();
            locationManager.RestartTo(sceneToRestart, true);
        }).AddTo(disposable);

        // Back and close input are ignored while no previous window is stored, which leaves the
        // exit window open.
        window.OnBack.Where(_ => window.gameObject.activeInHierarchy).Where(_ => previousWindow != null).Subscribe(_ =>
        {
            windowsManager.Open(previousWindow);
            Close();
        }).AddTo(disposable);

        windowInput.Close.Where(_ => window.gameObject.activeInHierarchy).Where(_ => previousWindow != null).Subscribe(_ =>
        {
            windowsManager.Open(previousWindow);
            Close();
        }).AddTo(disposable);

        // Only true values from the Apply stream trigger the window's Apply.
        windowInput.Apply.Where(x => window.gameObject.activeInHierarchy && x).Subscribe(_ =>
        {
            Apply();
        }).AddTo(disposable);
    }

    public override void Open(Data data)
    {
        base.Open(data);
        window.IsHub = data.IsHub;
        previousWindow = data.Window;
        sceneToRestart = data.SceneToRestart;
    }

    public override void Close()
    {
        // Unpauses the SFX bus on the back, cancel and restart paths alike, since each of them
        // calls Close.
        FMODUnity.RuntimeManager.GetBus("bus:/SFX").setPaused(false);
        base.Close();
    }

    /// <summary>
    /// Supplied on each Open: the window to reopen on back, the scene name for RestartTo, and the
    /// hub flag copied to the window.
    /// </summary>
    public struct Data
    {
        public Window Window;
        public string SceneToRestart;
        public bool IsHub;
    }
}
