/*
 * Turns the UI and Player actions of the playerInput object into reactive properties that other
 * code can subscribe to. Button presses become forced true notifications, and movement and
 * direction become filtered vectors. Initialize enables the input and ties the fade's start and
 * end to an internal flag. It then builds every action subscription in Create and listens for
 * device changes. All subscriptions live in one CompositeDisposable, which Dispose releases.
 * Action events reach the properties only while both the fade flag and OuterEnabled are true, but
 * gamepad connection changes raise Pause or Close directly.
 */
using Custom;
using InputSamples.Gestures;
using System;
using System.Linq;
using UniRx;
using UnityEngine;
using UnityEngine.InputSystem;
using Zenject;

namespace Modifiers
{
    public class WindowInputManager : IDisposable, IInitializable
    {
        /// <summary>
        /// Each accepted press sets true with forced notification, so subscribers see every press;
        /// nothing in this class sets these back to false.
        /// </summary>
        public readonly ReactiveProperty<bool> Apply = new(false);
        public readonly ReactiveProperty<bool> Close = new(false);
        public readonly ReactiveProperty<bool> Apply2 = new(false);
        public readonly ReactiveProperty<bool> Inventory = new(false);
        public readonly ReactiveProperty<bool> Pause = new(false);
        /// <summary>
        /// Zero vectors fail the magnitude filter, so releasing every key or centring the stick
        /// leaves the last direction here instead of resetting it.
        /// </summary>
        public readonly ReactiveProperty<Vector2> Movement = new(Vector2.zero);
        public readonly ReactiveProperty<Vector2> Direction = new(Vector2.zero);

        public ReactiveProperty<InputDevice> CurrentInputDevice = new(InputDevice.KeyboardAndMouse);

        public enum InputDevice
        {
            Touch,
            KeyboardAndMouse,
            Gamepad
        }

        private PlayerInput playerInput;
        private TransitionsFade transitionsFade;

        /// <summary>
        /// Set false on OnFadeIn and true again on OnFadeOut, so action input is ignored during
        /// that stretch.
        /// </summary>
        private bool enabled = true;
        /// <summary>
        /// External gate, set through SetActive or directly; both this and enabled must be true for
        /// an action event to update a property.
        /// </summary>
        public bool OuterEnabled = true;

        CompositeDisposable disposable;
        private IObservable<SwipeInput> pressPerformedLeft;

        /// <summary>
        /// Compared with squared length, so vectors shorter than about 0.55 are dropped: a stick at
        /// (0.5, 0) gives 0.25 and is ignored, while (0.6, 0) gives 0.36 and passes.
        /// </summary>
        private const float minStickSqrMagnitude = 0.3f;

        public WindowInputManager(PlayerInput playerInput, TransitionsFade transitionsFade)
        {
            this.playerInput = playerInput;
            this.transitionsFade = transitionsFade;
        }

        public void Initialize()
        {
            // Must exist before Create runs, because every subscription made there is added to
            // this container.
            disposable = new CompositeDisposable();

            playerInput.Enable();

            transitionsFade.OnFadeIn.Subscribe(_ =>
            {
                enabled = false;
            }).AddTo(disposable);

            transitionsFade.OnFadeOut.Subscribe(_ =>
            {
                enabled = true;
            }).AddTo(disposable);

            Create();

            // A static event, so the handler keeps this instance reachable until Dispose removes
            // it.
            InputSystem.onDeviceChange += OnDevicesChanged;
        }

        public void SetActive(bool value)
        {
            OuterEnabled = value;
        }

        private void OnDevicesChanged(UnityEngine.InputSystem.InputDevice inputDevice, InputDeviceChange change)
        {
            // Only gamepads are handled. A disconnect forces Pause to true, and any other gamepad
            // change, such as being added, forces Close to true, regardless of enabled or
            // OuterEnabled.
            if (inputDevice is Gamepad)
            {
                if (change == InputDeviceChange.Disconnected)
                {
                    Pause.SetValueAndForceNotify(true);
                }
                else
                {
                    Close.SetValueAndForceNotify(true);
                }
            }
        }

        public void Create()
        {
            // FromEvent attaches its handler to the action when subscribed and detaches it when
            // that subscription is disposed, so handlers exist only from the Subscribe calls below
            // until Dispose.
            var applyPerformed = Observable.FromEvent<InputAction.CallbackContext>
                (
                    action => playerInput.UI.Apply.performed += action,
                    action => playerInput.UI.Apply.performed -= action
                ).SelectTo(true);

            var apply2Performed = Observable.FromEvent<InputAction.CallbackContext>
               (
                   action => playerInput.UI.Additional.performed += action,
                   action => playerInput.UI.Additional.performed -= action
               ).SelectTo(true);

            var closePerformed = Observable.FromEvent<InputAction.CallbackContext>
                (
                    action => playerInput.UI.Close.performed += action,
                    action => playerInput.UI.Close.performed -= action
                ).SelectTo(true);

            var pauseCanceled = Observable.FromEvent<InputAction.CallbackContext>
                (
                    action => playerInput.UI.Pause.performed += action,
                    action => playerInput.UI.Pause.performed -= action
                ).SelectTo(true);

            var inventoryInput = Observable.FromEvent<InputAction.CallbackContext>
            (
                action => playerInput.Player.Inventory.performed += action,
                action => playerInput.Player.Inventory.performed -= action
            ).SelectTo(true);

            // Analog path: the raw Vector2 is not normalized, so its length can fall below the
            // threshold.
            var movementInputPerformed = Observable.FromEvent<InputAction.CallbackContext>
                (
                    action => playerInput.Player.Movement.performed += action,
                    action => playerInput.Player.Movement.performed -= action
                ).Select(ctx => ctx.ReadValue<Vector2>());

            // Merging each key's performed and canceled streams makes that key hold its unit
            // vector while pressed and zero after release. StartWith(zero) lets CombineLatest emit
            // before every key has been touched.
            var upPerformed = Observable.FromEvent<InputAction.CallbackContext>
            (
                action => playerInput.Player.Up.performed += action,
                action => playerInput.Player.Up.performed -= action
            ).SelectTo(Vector2.up).StartWith(Vector2.zero);

            var upCanceled = Observable.FromEvent<InputAction.CallbackContext>
            (
                action => playerInput.Player.Up.canceled += action,
                action => playerInput.Player.Up.canceled -= action
            ).SelectTo(Vector2.zero).StartWith(Vector2.zero);

            var downPerformed = Observable.FromEvent<InputAction.CallbackContext>
            (
                action => playerInput.Player.Down.performed += action,
                action => playerInput.Player.Down.performed -= action
            ).SelectTo(Vector2.down).StartWith(Vector2.zero);

            var downCanceled = Observable.FromEvent<InputAction.CallbackContext>
            (
                action => playerInput.Player.Down.canceled += action,
                action => playerInput.Player.Down.canceled -= action
            ).SelectTo(Vector2.zero).StartWith(Vector2.zero);

            var rightPerformed = Observable.FromEvent<InputAction.CallbackContext>
            (
                action => playerInput.Player.Right.performed += action,
                action => playerInput.Player.Right.performed -= action
            ).SelectTo(Vector2.right).StartWith(Vector2.zero);

            var rightCanceled = Observable.FromEvent<InputAction.CallbackContext>
            (
                action => playerInput.Player.Right.canceled += action,
                action => playerInput.Player.Right.canceled -= action
            ).SelectTo(Vector2.zero).StartWith(Vector2.zero);

            var leftPerformed = Observable.FromEvent<InputAction.CallbackContext>
            (
                action => playerInput.Player.Left.performed += action,
                action => playerInput.Player.Left.performed -= action
            ).SelectTo(Vector2.left).StartWith(Vector2.zero);

            var leftCanceled = Observable.FromEvent<InputAction.CallbackContext>
            (
                action => playerInput.Player.Left.canceled += action,
                action => playerInput.Player.Left.canceled -= action
            ).SelectTo(Vector2.zero).StartWith(Vector2.zero);

            // Adds the four key states and normalizes the sum. Up plus right gives (1, 1), then
            // about (0.707, 0.707). Up plus down cancels to zero, stays zero after normalizing,
            // and is dropped by the threshold below.
            var calculatedMovement = Observable.CombineLatest(
                   Observable.Merge(upPerformed, upCanceled),
                   Observable.Merge(rightPerformed, rightCanceled),
                   Observable.Merge(leftPerformed, leftCanceled),
                   Observable.Merge(downPerformed, downCanceled),
                   (upVector, rightVector, leftVector, downVector) => upVector + rightVector + leftVector + downVector)
                   .Select(x => x.normalized);

            // The gate is checked per event, so presses made while disabled are dropped, not
            // queued.
            applyPerformed.Where(_ => enabled && OuterEnabled).Subscribe(x => Apply.SetValueAndForceNotify(x)).AddTo(disposable);
            apply2Performed.Where(_ => enabled && OuterEnabled).Subscribe(x => Apply2.SetValueAndForceNotify(x)).AddTo(disposable);
            closePerformed.Where(_ => enabled && OuterEnabled).Subscribe(x => Close.SetValueAndForceNotify(x)).AddTo(disposable);
            pauseCanceled.Where(_ => enabled && OuterEnabled).Subscribe(x => Pause.SetValueAndForceNotify(x)).AddTo(disposable);
            inventoryInput.Where(_ => enabled && OuterEnabled).Subscribe(x => Inventory.SetValueAndForceNotify(x)).AddTo(disposable);

            // Analog and key movement share one output, and whichever emits last wins.
            movementInputPerformed.Merge(calculatedMovement)
                .Where(_ => enabled && OuterEnabled)
                .Where(movement => movement.sqrMagnitude > minStickSqrMagnitude)
                .Subscribe(x => Movement.SetValueAndForceNotify(x))
                .AddTo(disposable);

            // Direction has only the analog path, with the same gate and threshold as movement.
            Observable.FromEvent<InputAction.CallbackContext>(action => playerInput.Player.Direction.performed += action, action => playerInput.Player.Direction.performed -= action)
                .Select(context => context.ReadValue<Vector2>())
                .Where(_ => enabled && OuterEnabled)
                .Where(movement => movement.sqrMagnitude > minStickSqrMagnitude)
                .Subscribe(direction => Direction.SetValueAndForceNotify(direction))
                .AddTo(disposable);
        }

        private void ObserveInputDevice()
        {
            var touchPerformed = pressPerformedLeft.Select(_ => InputDevice.Touch);

            var inputDevicePerformed = playerInput.Player.Get().actions.Select(item => Observable.FromEvent<InputAction.CallbackContext>(
                    action => item.performed += action, action => item.performed -= action)
                .Select(ctx => ctx.control.device is Gamepad ? InputDevice.Gamepad : InputDevice.KeyboardAndMouse))
                .Aggregate(
                    touchPerformed, (current, devicePerformed) => Observable.Merge(current, devicePerformed));

            inputDevicePerformed.Where(inputDevice => inputDevice != CurrentInputDevice.Value)
                .Subscribe(inputDevice => CurrentInputDevice.Value = inputDevice)
                .AddTo(disposable);
        }

        public void Dispose()
        {
            // Removes the static handler; the null check on disposable lets Dispose run without
            // error when Initialize was never called.
            InputSystem.onDeviceChange -= OnDevicesChanged;

            disposable?.Dispose();
        }
    }
}
