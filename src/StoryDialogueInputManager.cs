/*
 * Keeps Apply true while the UI Apply action is held and false once it is released. The release is
 * applied one frame late, so code polling Apply in the release frame still sees true.
 */
using System;
using UnityEngine;
using UniRx;


public class StoryDialogueInputManager : IDisposable
{
    private CompositeDisposable disposable;
    public PlayerInput PlayerInput;
    public readonly ReactiveProperty<bool> Apply = new ReactiveProperty<bool>(false);
    public StoryDialogueInputManager(PlayerInput playerInput)
    {
        this.PlayerInput = playerInput;
        disposable = new CompositeDisposable();
        
        // ShareReplay(1) keeps a single subscription to the performed event and replays the last
        // press to anyone who subscribes later.
        var pressObservable = Observable.FromEvent<UnityEngine.InputSystem.InputAction.CallbackContext>(
                action => playerInput.UI.Apply.performed += action,
                action => playerInput.UI.Apply.performed -= action)
            .SelectTo(true).ShareReplay(1);
        // DelayFrame(1) holds the release back by one frame, so a press and release in the same
        // frame still leave Apply true for one frame.
        var cancelObservable = Observable.FromEvent<UnityEngine.InputSystem.InputAction.CallbackContext>(
                action => playerInput.UI.Apply.canceled += action,
                action => playerInput.UI.Apply.canceled -= action)
            .SelectTo(false).DelayFrame(1);
        
        Observable.Merge(pressObservable, cancelObservable)
            .Subscribe(x => Apply.Value = x)
            .AddTo(disposable);
    }

    public void Dispose()
    {
        disposable?.Dispose();
    }
}
