/*
 * Turns Input System action callbacks into three reactive properties that other code can subscribe
 * to: Apply, Close and Movement. The constructor wires every subscription at once and collects
 * them in one CompositeDisposable, so Dispose detaches all handlers together. Movement mixes two
 * sources, the analogue stick value and a vector built from four direction buttons, and whichever
 * source emitted last sets the value. Each property is pushed with forced notification, so
 * subscribers also hear repeated equal values.
 */
using System;
using UniRx;
using UnityEngine;

namespace Hub
{
    public class CampInputManager : IDisposable
    {
        /// <summary>
        /// Owns every subscription made in the constructor; disposing it runs each FromEvent remove
        /// handler, unhooking the Input System callbacks.
        /// </summary>
        private CompositeDisposable disposable;

        public PlayerInput PlayerInput;

        /// <summary>
        /// Only ever set to true here, once per Apply press; nothing in this class sets it back to
        /// false, so each press reaches subscribers only as a forced notification of true.
        /// </summary>
        public readonly ReactiveProperty<bool> Apply = new(false);
        /// <summary>
        /// Goes true when Close is performed and back to false when it is canceled on release.
        /// </summary>
        public readonly ReactiveProperty<bool> Close = new(false);

        /// <summary>
        /// Button input yields a vector of length one or zero; stick values are passed through as
        /// read.
        /// </summary>
        public readonly ReactiveProperty<Vector2> Movement = new(Vector2.zero);


        public CampInputManager(PlayerInput playerInput)
        {
            PlayerInput = playerInput;
            disposable = new CompositeDisposable();

            var apply =
                Observable
                .FromEvent<UnityEngine.InputSystem.InputAction.CallbackContext>(
                    action => playerInput.UI.Apply.performed += action,
                    action => playerInput.UI.Apply.performed -= action)
                .SelectTo(true);

            var close =
                Observable
                .FromEvent<UnityEngine.InputSystem.InputAction.CallbackContext>(
                    action => playerInput.UI.Close.performed += action,
                    action => playerInput.UI.Close.performed -= action)
                .SelectTo(true);

            // Mapping the release of Close to false lets Close follow the held state of the
            // button.
            var resetClick =
                Observable
                .FromEvent<UnityEngine.InputSystem.InputAction.CallbackContext>(
                    action => playerInput.UI.Close.canceled += action,
                    action => playerInput.UI.Close.canceled -= action)
                .SelectTo(false);

            var moveStickValue =
                Observable
                .FromEvent<UnityEngine.InputSystem.InputAction.CallbackContext>(
                    action => playerInput.Player.Movement.performed += action,
                    action => playerInput.Player.Movement.performed -= action)
                .Select(ctx => ctx.ReadValue<Vector2>());

            // StartWith(Vector2.zero) gives each direction an initial value, which CombineLatest
            // needs before it emits; without it no button vector would appear until all four keys
            // had been pressed at least once.
            var moveUpClick =
                Observable
                .FromEvent<UnityEngine.InputSystem.InputAction.CallbackContext>(
                    action => playerInput.Player.Up.performed += action,
                    action => playerInput.Player.Up.performed -= action)
                .SelectTo(Vector2.up)
                .StartWith(Vector2.zero);

            // Release maps to zero so this direction's contribution drops out; merged with the
            // press stream, the latest of the two is the direction's current value.
            var moveUpResetClick =
                Observable
                .FromEvent<UnityEngine.InputSystem.InputAction.CallbackContext>(
                    action => playerInput.Player.Up.canceled += action,
                    action => playerInput.Player.Up.canceled -= action)
                .SelectTo(Vector2.zero)
                .StartWith(Vector2.zero);

            var moveDownClick =
                Observable
                .FromEvent<UnityEngine.InputSystem.InputAction.CallbackContext>(
                    action => playerInput.Player.Down.performed += action,
                    action => playerInput.Player.Down.performed -= action)
                .SelectTo(Vector2.down)
                .StartWith(Vector2.zero);

            var moveDownResetClick =
                Observable
                .FromEvent<UnityEngine.InputSystem.InputAction.CallbackContext>(
                    action => playerInput.Player.Down.canceled += action,
                    action => playerInput.Player.Down.canceled -= action)
                .SelectTo(Vector2.zero)
                .StartWith(Vector2.zero);

            var moveRightClick =
                Observable
                .FromEvent<UnityEngine.InputSystem.InputAction.CallbackContext>(
                    action => playerInput.Player.Right.performed += action,
                    action => playerInput.Player.Right.performed -= action)
                .SelectTo(Vector2.right)
                .StartWith(Vector2.zero);

            var moveRightResetClick =
                Observable
                .FromEvent<UnityEngine.InputSystem.InputAction.CallbackContext>(
                    action => playerInput.Player.Right.canceled += action,
                    action => playerInput.Player.Right.canceled -= action)
                .SelectTo(Vector2.zero)
                .StartWith(Vector2.zero);

            var moveLeftClick =
                Observable
                .FromEvent<UnityEngine.InputSystem.InputAction.CallbackContext>(
                    action => playerInput.Player.Left.performed += action,
                    action => playerInput.Player.Left.performed -= action)
                .SelectTo(Vector2.left)
                .StartWith(Vector2.zero);

            var moveLeftResetClick =
                Observable
                .FromEvent<UnityEngine.InputSystem.InputAction.CallbackContext>(
                    action => playerInput.Player.Left.canceled += action,
                    action => playerInput.Player.Left.canceled -= action)
                .SelectTo(Vector2.zero)
                .StartWith(Vector2.zero);

            // Sums the four current direction vectors and normalizes. For example, Up and Right
            // held gives (0,1)+(1,0)=(1,1), normalized to about (0.707,0.707), so diagonals are no
            // longer than straight moves; Up and Down held cancel to (0,0), which stays zero.
            var moveButtonValue =
                Observable
                    .CombineLatest(
                        moveUpClick.Merge(moveUpResetClick),
                        moveRightClick.Merge(moveRightResetClick),
                        moveLeftClick.Merge(moveLeftResetClick),
                        moveDownClick.Merge(moveDownResetClick),
                        (upVector, rightVector, leftVector, downVector) => upVector + rightVector + leftVector + downVector)
                    .Select(x => x.normalized);

            // Forced notification makes every press reach subscribers even though the value is
            // already true after the first one.
            apply
                .Subscribe(x => Apply.SetValueAndForceNotify(x)).AddTo(disposable);

            close
                .Merge(resetClick)
                .Subscribe(x => Close.SetValueAndForceNotify(x)).AddTo(disposable);

            // Stick and button streams are merged, not combined, so the latest event from either
            // replaces Movement outright. During construction the StartWith values already push
            // Vector2.zero through here.
            moveStickValue
                .Merge(moveButtonValue)
                .Subscribe(x => Movement.SetValueAndForceNotify(x)).AddTo(disposable);
        }

        /// <summary>
        /// Detaches the Input System handlers; the reactive properties themselves are not disposed
        /// here.
        /// </summary>
        public void Dispose()
        {
            disposable?.Dispose();
        }
    }
}
