/*
 * Drives the delete confirmation window. Close input, cancel and a confirmed delete each close it
 * and reopen the saves list; on confirm the deletion runs first. Open passes the chosen slot id on
 * to the window.
 */
using Modifiers;
using SolidUtilities;
using UI.Windows;
using UniRx;
using UnityEngine;
using Zenject;

public class DeleteSaveWindowPresenter : DataWindowPresenter<DeleteSaveWindow, int>
{
    [Inject] private SavesWindowPresenter savesWindowPresenter;

    public DeleteSaveWindowPresenter(WindowInputManager windowInput, DeleteSaveWindow window, WindowsManager windowsManager)
        : base(windowInput, window, windowsManager)
    {
        // Disposes whatever the base constructor registered, so only the handlers below stay
        // active.
        disposable.Clear();

        windowInput.Close.Where(_ => window.gameObject.activeInHierarchy).Subscribe(_ =>
        {
            Close();
            savesWindowPresenter.Open();
        }).AddTo(disposable);

        window.OnDelete.Subscribe(_ =>
        {
            window.Delete();
            Close();
            savesWindowPresenter.Open();
        }).AddTo(disposable);

        window.OnBack.Subscribe(_ =>
        {
            Close();
            savesWindowPresenter.Open();
        }).AddTo(disposable);

        // Apply input is honoured only while the window is active in the hierarchy.
        windowInput.Apply.Where(_ => window.gameObject.activeInHierarchy).Subscribe(_ =>
        {
            Apply();
        }).AddTo(disposable);
    }

    public override void Open(int data)
    {
        base.Open(data);
        window.SetData(data);
    }
}
