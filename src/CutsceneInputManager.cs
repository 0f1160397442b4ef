/*
 * Turns the Apply action from the UI input map into streams: Apply follows press (true) and
 * release (false), and ApplyHold fires when the button is held for HoldTime seconds. Each Merge
 * subscribes to the performed and canceled events separately, so each adds its own handlers.
 * OnPressAnyButton reacts to any button on any device, not only Apply. Dispose tears down the
 * Apply and hold subscriptions.
 */
using System;
using UniRx;
using UnityEngine;

public class CutsceneInputManager : System.IDisposable
{
    public readonly IObservable<Unit> OnPressAnyButton;

    private IDisposable eventL;
    private CompositeDisposable disposable;
    public PlayerInput PlayerInput;
    public readonly ReactiveProperty<bool> Apply = new ReactiveProperty<bool>(false);
    public readonly Subject<Unit> ApplyHold = new Subject<Unit>();
    public float HoldTime = 2f;

    public CutsceneInputManager(PlayerInput playerInput)
    {
        this.PlayerInput = playerInput;
        disposable = new CompositeDisposable();

        var pressObservable = Observable.FromEvent<UnityEngine.InputSystem.InputAction.CallbackContext>(
                action => playerInput.UI.Apply.performed += action,
                action => playerInput.UI.Apply.performed -= action)
            .SelectTo(true);
        var cancelObservable = Observable.FromEvent<UnityEngine.InputSystem.InputAction.CallbackContext>(
                action => playerInput.UI.Apply.canceled += action,
                action => playerInput.UI.Apply.canceled -= action)
            .SelectTo(false);
        
        // SetValueAndForceNotify pushes a value even if it equals the current one, so subscribers
        // still hear about a repeated press.
        Observable.Merge(pressObservable, cancelObservable)
            .Subscribe(x => Apply.SetValueAndForceNotify(x))
            .AddTo(disposable);

        // SelectManyLatest drops the previous inner stream whenever a new press or release
        // arrives. A press starts a HoldTime timer, while a release swaps in a timer that
        // TakeWhile(false) silences. Pressing at 0s and releasing at 1.5s therefore fires nothing,
        // but holding past 2s fires ApplyHold once. HoldTime is read when the press arrives.
        Observable.Merge(pressObservable, cancelObservable)
            .SelectManyLatest(x =>
                Observable.Timer(TimeSpan.FromSeconds(HoldTime))
                    .TakeWhile(_ => x)
                    .SelectTo(x))
            .Where(x => x)
            .Subscribe(x =>
            {
                ApplyHold.OnNext(Unit.Default);
            })
            .AddTo(disposable);
        OnPressAnyButton = UnityEngine.InputSystem.InputSystem.onAnyButtonPress.AsObservable().SelectTo(Unit.Default);
    }

    /// <summary>
    /// Turns the whole PlayerInput on or off, which also stops or restarts the Apply events that
    /// the streams above listen to.
    /// </summary>
    public void PlayerInputSetActive(bool status)
    {
        if (status)
        {
            this.PlayerInput.Enable();
            return;
        }
        this.PlayerInput.Disable();
    }

    public void Dispose()
    {
        disposable?.Dispose();
        eventL?.Dispose();
    }


}
