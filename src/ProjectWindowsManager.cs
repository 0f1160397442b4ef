/*
 * Keeps the list of open ProjectWindows and pauses the game while they are shown. Open moves a
 * window under the canvas and shows it two frames later. For pausing windows, Open also turns off
 * every player's input and freezes time at once. Close removes the window, restores time when no
 * pausing window is left, and turns input back on two frames later. IsAnyWindowOpened is set true
 * only by the delayed open and is cleared one frame after the list empties.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using Helpers;
using Managers;
using UniRx;

public class ProjectWindowsManager : IDisposable
{
    private PlayersManager playersManager;

    public bool IsAnyWindowOpened { get; private set; }

    public List<ProjectWindow> Windows => windows;

    public ProjectCanvas projectCanvas { get; private set; }

    private List<ProjectWindow> windows = new();
    private CompositeDisposable disposable = new();

    private Subject<Unit> enablePlayersStream = new();
    private Subject<Unit> setAllWindowsClosedStream = new();

    public ProjectWindowsManager(PlayersManager playersManager, ProjectCanvas projectCanvas)
    {
        this.playersManager = playersManager;
        this.projectCanvas = projectCanvas;

        enablePlayersStream.DelayFrame(2)
            .Subscribe(_ => EnablePlayers())
            .AddTo(disposable);

        setAllWindowsClosedStream.DelayFrame(1)
            .Subscribe(_ => IsAnyWindowOpened = false)
            .AddTo(disposable);
    }

    public void Open(ProjectWindow window)
    {
        // A single window is dropped silently while another is open, and nothing is added or
        // paused.
        if (window.IsSingle && IsAnyWindowOpened)
        {
            return;
        }

        windows.Add(window);
        window.transform.parent = projectCanvas.WindowsParent;

        MyObservable.Just().DelayFrame(2)
            .First()
            .Subscribe(_ =>
            {
                window.Open();
                IsAnyWindowOpened = true;

            })
            .AddTo(disposable);

        if (!window.IsPausing)
        {
            return;
        }

        playersManager.Players.ForEach(player => { player.PlayerInputManager.SetActive(false); });
        TimeScaleHelper.Pause();
    }

    public void Close(ProjectWindow window)
    {
        window.Close();
        windows.Remove(window);

        // All is true on an empty list, so closing the last pausing window restores time. With two
        // pausing windows open, closing one leaves time frozen.
        var isAnyPaused = window.IsPausing && windows.All(b => !b.IsPausing);
        if (isAnyPaused)
        {
            TimeScaleHelper.Reset();
        }

        var isEmpty = windows.IsEmpty();

        if (isEmpty)
        {
            setAllWindowsClosedStream.OnNext(Unit.Default);
        }

        // Input comes back only when time was restored or no window is left. Closing a non-pausing
        // window while a pausing one stays open returns here.
        if (!isAnyPaused && !isEmpty)
        {
            return;
        }

        enablePlayersStream.OnNext(Unit.Default);
    }

    private void EnablePlayers()
    {
        playersManager.Players.ForEach(player => { player.PlayerInputManager.SetActive(true); });
    }

    public void Dispose()
    {
        disposable?.Dispose();
    }
}
