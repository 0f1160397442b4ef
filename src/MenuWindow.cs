/*
 * Main menu window that raises start, settings and exit subjects from its button handlers and
 * plays no open or close sound. Focus goes to the start button both at Start and on every Open.
 */
using UI.Windows;
using UniRx;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class MenuWindow : Window 
{
    [SerializeField] private Button startGame;
    [SerializeField] private Button settings;
	[SerializeField] private Button exit;

    public Subject<Unit> OnStartGame = new Subject<Unit>();
    public Subject<Unit> OnSettings = new Subject<Unit>();
    public Subject<Unit> OnExit = new Subject<Unit>();

    protected override Models.FmodAudioData WindowOpenSound => null;
    protected override Models.FmodAudioData WindowCloseSound => null;

    /// <summary>
    /// Tolerates a missing EventSystem. With no focused Button it returns before base.Apply, so
    /// confirm input does nothing.
    /// </summary>
    public override void Apply()
    {
        Button button = null;
        if (EventSystem.current != null && EventSystem.current.currentSelectedGameObject != null)
        {
            EventSystem.current.currentSelectedGameObject.TryGetComponent<Button>(out button);
        }
        if (button == null)
        {
            return;
        }

        base.Apply();
        button.onClick.Invoke();
    }

    public override void Start()
    {
        base.Start();
        SelectStartButton();
    }

    public override void Open()
    {
        base.Open();
        SelectStartButton();
    }

    public void SelectStartButton()
    {
        // Needs an EventSystem to exist, since it is called from both Start and Open without a
        // check.
        EventSystem.current.SetSelectedGameObject(startGame.gameObject);
    }

    public void StartGame()
    {
        OnStartGame.OnNext(Unit.Default);
    }

    public void Settings()
    {
        OnSettings.OnNext(Unit.Default);
    }

    public void Exit()
    {
        OnExit.OnNext(Unit.Default);
    }
}
