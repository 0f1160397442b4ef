/*
 * Closes the trainer window through its presenter's Close when the window reports continue or
 * more.
 */
using Modifiers;
using UI.Windows;
using UniRx;
using UnityEngine;
using Zenject;

public class TrainerWindowPresenter : WindowPresenter<TrainerWindow>
{
    public TrainerWindowPresenter(WindowInputManager windowInput, TrainerWindow window, WindowsManager windowsManager) : base(windowInput, window, windowsManager)
    {
        window.OnContinue
            .Subscribe(_ => Close())
            .AddTo(disposable);
        window.OnMore
            .Subscribe(_ => Close())
            .AddTo(disposable);
    }
}
