/*
 * Closes the location selection window through this presenter whenever the window raises its back
 * event.
 */
using Modifiers;
using UI.Windows;
using UniRx;
using Zenject;

public class SelectLocationWindowPresenter : WindowPresenter<SelectLocationWindow>
{
    public SelectLocationWindowPresenter(WindowInputManager windowInput, SelectLocationWindow window, WindowsManager windowsManager) : base(windowInput, window, windowsManager)
    {
        window.OnBack
            .Subscribe(_ => Close())
            .AddTo(disposable);
    }
}
