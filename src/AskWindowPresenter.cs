/*
 * Wraps an AskWindow for callers. It forwards the window's answers to its own OnYes and OnNo
 * streams and closes the window after either answer. It keeps the yes-enabled flag on its side, so
 * a disabled yes is ignored even when the click arrives some other way.
 */
using System;
using Modifiers;
using UniRx;
using UnityEngine;

public class AskWindowPresenter : ProjectWindowsPresenter<AskWindow>
{
    public Subject<Unit> OnYes = new Subject<Unit>();
    public Subject<Unit> OnNo = new Subject<Unit>();

    private bool yesButtonEnabled = true;

    public AskWindowPresenter(WindowInputManager windowInput, AskWindow window, ProjectWindowsManager windowsManager) : base(windowInput, window, windowsManager)
    {
        window.OnNo.Subscribe(a =>
        {
            OnNo.OnNext(a);
            Close();
        }).AddTo(disposable);

        // The flag is checked here as well, because AskWindow.Apply can invoke a non-interactable
        // button's onClick.
        window.OnYes.Where(_ => yesButtonEnabled).Subscribe(a =>
        {
            OnYes.OnNext(a);
            Close();
        }).AddTo(disposable);
    }

    /// <summary>
    /// Updates both the filter flag and the button's interactable state, so the two stay in step.
    /// </summary>
    public void EnableYesButton(bool status)
    {
        yesButtonEnabled = status;
        window.EnableYesButton(status);
    }

    public void SetAsk(string ask)
    {
        window.SetAsk(ask);
    }

    public void SetTitle(string title)
    {
        window.SetTitle(title);
    }

    public void SetChooseButton(string yes, string no)
    {
        window.SetChooseButton(yes, no);
    }
}
