/*
 * Presenter for CallboardWindow. It only passes its dependencies on to the generic base presenter.
 */
using Modifiers;
using UI.Windows;
using UniRx;
using UnityEngine;

public class CallboardWindowPresenter : WindowPresenter<CallboardWindow>
{
    public CallboardWindowPresenter(WindowInputManager windowInput, CallboardWindow window, WindowsManager windowsManager) : base(windowInput, window, windowsManager)
    {
    }
}
