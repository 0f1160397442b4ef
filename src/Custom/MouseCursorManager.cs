/*
 * Applies the custom mouse cursor and confines it to the game window. It switches to the pressed
 * cursor image when Action is performed and back when Attack is canceled. It also hides the cursor
 * while the latest device is a Gamepad. Every subscription goes into one CompositeDisposable that
 * Dispose releases.
 */
using System;
using InsaneScatterbrain;
using ScrObj;
using UniRx;
using UnityEngine;
using UnityEngine.InputSystem;

namespace Custom
{
    public class MouseCursorManager : IDisposable
    {
        private bool isPressedCursor;
        public bool Enabled = true;
        private CompositeDisposable disposable = new CompositeDisposable();

        public MouseCursorManager(RandomSettings randomSettings, Managers.DeviceManager deviceManager, PlayerInput playerInput)
        {
            Cursor.SetCursor(randomSettings.MouseCursor, randomSettings.MouseHotSpot, CursorMode.Auto);
            playerInput.Enable();
            LockCursor();
            // Action performed maps to true and Attack canceled to false, so press and release
            // come from two different actions merged into one stream.
            var attack1 = Observable.FromEvent<InputAction.CallbackContext>(
                action => playerInput.Player.Action.performed += action,
                action => playerInput.Player.Action.performed -= action).SelectTo(true);
            var attack2 = Observable.FromEvent<InputAction.CallbackContext>(
                action => playerInput.Player.Attack.canceled += action,
                action => playerInput.Player.Attack.canceled -= action).SelectTo(false);
            attack1.Merge(attack2).Subscribe(x =>
            {
                if (x)
                {
                    // isPressedCursor keeps a repeated event from setting the cursor again. For
                    // example, two performed events in a row set the pressed image once.
                    if (!isPressedCursor)
                    {
                        Cursor.SetCursor(randomSettings.MousePressedCursor, randomSettings.MouseHotSpot, CursorMode.Auto);
                    }
                    isPressedCursor = true;
                }

                if (!x)
                {
                    if (isPressedCursor)
                    {
                        Cursor.SetCursor(randomSettings.MouseCursor, randomSettings.MouseHotSpot, CursorMode.Auto);
                    }
                    isPressedCursor = false;
                }
            }).AddTo(disposable);
            // This sets the starting visibility. Any device that is not a Gamepad, including a
            // null value, leaves the cursor visible.
            Cursor.visible = deviceManager.InputDevice.Value is not Gamepad;
            // Both device changes and any input press re-check visibility against that device.
            // While Enabled is false, visibility is left as it is.
            Observable.Merge(deviceManager.InputDevice, deviceManager.OnAnyInputPress.Select(ctx => ctx.control.device)).Where(_ => Enabled).Subscribe(x => Cursor.visible = x is not Gamepad).AddTo(disposable);
        }

        private void LockCursor()
        {
            Cursor.lockState = CursorLockMode.Confined;
        }

        public void Dispose()
        {
            disposable?.Dispose();
        }
    }
}
