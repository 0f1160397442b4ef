/*
 * Generic presenter that drives one ProjectWindow through ProjectWindowsManager. The shared Close
 * and Apply input reaches the window only while its GameObject is active in the hierarchy. Open
 * and Close go through the manager, which handles pausing and player input.
 */
using System;
using Modifiers;
using UniRx;
using UnityEngine;

public class ProjectWindowsPresenter<T> : IDisposable where T : ProjectWindow
{
    public IObservable<bool> OnComplete { get; set; }
    
    public Subject<bool> OnCompleted = new Subject<bool>();
    public Subject<Unit> OnClose = new Subject<Unit>();

    protected WindowInputManager windowInput;
    protected ProjectWindowsManager projectWindowsManager;
    protected T window;

    protected CompositeDisposable disposable = new CompositeDisposable();


    public ProjectWindowsPresenter(WindowInputManager windowInput, T window, ProjectWindowsManager projectWindowsManager)
    {
        this.windowInput = windowInput;
        this.window = window;
        this.projectWindowsManager = projectWindowsManager;

        OnComplete = OnCompleted.AsObservable();

        windowInput.Close
            .Where(_ => window.gameObject.activeInHierarchy)
            .Subscribe(_ => Close())
            .AddTo(disposable);

        windowInput.Apply
            .Where(_ => window.gameObject.activeInHierarchy)
            .Subscribe(_ => Apply())
            .AddTo(disposable);
    }

    public virtual void Open()
    {
        projectWindowsManager.Open(window);
    }

    public virtual void Apply()
    {
        window.Apply();
    }

    public virtual void Close()
    {
        // Close input on a window that is not open is ignored, so OnClose fires at most once per
        // opening and the manager's list is left alone.
        if (!window.IsOpened)
        {
            return;
        }
        
        OnClose.OnNext(Unit.Default);
        projectWindowsManager.Close(window);
    }

    public void Dispose()
    {
        disposable?.Dispose();
    }
}
