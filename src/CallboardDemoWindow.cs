/*
 * Notice window with "more" and "continue" choices. It focuses the continue button on open, and
 * Apply clicks whichever button has focus. More raises OnMore and then opens the injected demo
 * window.
 */
using UI.Windows;
using UniRx;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Zenject;

public class CallboardDemoWindow : Window
{
    public Subject<Unit> OnMore = new Subject<Unit>();
    public Subject<Unit> OnContinue = new Subject<Unit>();

    [SerializeReference]
    private Button continueButton;

    [Inject]
    private DemoWindowPresenter demoWindowPresenter;

    protected override Models.FmodAudioData WindowCloseSound => new Models.FmodAudioData("UI/PauseWindow/PauseClose", transform);
    protected override Models.FmodAudioData WindowOpenSound => new Models.FmodAudioData("UI/PauseWindow/PauseOpen", transform);


    public override void Open()
    {
        base.Open();

        EventSystem.current.SetSelectedGameObject(continueButton.gameObject);
    }

    /// <summary>
    /// Returns early when nothing is focused or the focused object has no Button, so base.Apply
    /// runs only alongside a click.
    /// </summary>
    public override void Apply()
    {
        if (EventSystem.current.currentSelectedGameObject == null)
            return;

        EventSystem.current.currentSelectedGameObject.TryGetComponent<Button>(out var button);

        if (button == null)
            return;

        base.Apply();
        button.onClick.Invoke();
    }

    /// <summary>
    /// OnMore is raised before the demo window opens, so subscribers, such as the presenter that
    /// closes this window, run first.
    /// </summary>
    public void More()
    {
        OnMore.OnNext(Unit.Default);

        demoWindowPresenter.Open();
    }

    public void Continue()
    {
        OnContinue.OnNext(Unit.Default);
    }
}
