/*
 * Closes the callboard demo window when either of its two choices is made. The subscriptions are
 * tied to the base presenter's disposable.
 */
using System;
using Modifiers;
using UI.Windows;
using UniRx;
using UnityEngine;

public class CallboardDemoWindowPresenter : WindowPresenter<CallboardDemoWindow>
{
    public CallboardDemoWindowPresenter(WindowInputManager windowInput, CallboardDemoWindow window, WindowsManager windowsManager) : base(windowInput, window, windowsManager)
    {
        window.OnContinue.Subscribe(_ =>
        {
            Close();
        }).AddTo(disposable);

        window.OnMore.Subscribe(_ =>
        {
            Close();
        }).AddTo(disposable);
    }
}
