/*
 * Watches every action in the Player map for performed events, republishes each press, and records
 * the device and control scheme behind a press when the scheme changes. GetScheme maps a device to
 * a scheme by matching its name against scheme control paths, then against known gamepad keywords,
 * and otherwise falls back to a scheme named Xbox. IsActive gates the press handling, and
 * IsKeyboardAndMouse checks the stored device against the schemes.
 */
#region

using System;
using System.Collections.Generic;
using System.Linq;
using UniRx;
using UnityEngine.InputSystem;

#endregion

namespace Managers {
    public class DeviceManager : IDisposable {
        private const string KeyboardAndMouse = "Keyboard and mouse";
        private PlayerInput playerInput;

        private const string DefaultScheme = "Xbox";

        /// <summary>
        /// A new list is built on each read; the order matters because GetScheme takes the first
        /// keyword found in the device name.
        /// </summary>
        private List<string> devicesKeys => new List<string> { "XInput", "Dual", "Switch", DefaultScheme };

        public ReactiveProperty<InputDevice> InputDevice { get; } = new ReactiveProperty<InputDevice>();

        public ReactiveProperty<InputControlScheme>
            InputControlScheme { get; } =
            new ReactiveProperty<InputControlScheme>();

        public Subject<InputAction.CallbackContext> OnAnyInputPress { get; } = new Subject<InputAction.CallbackContext>();

        public ReactiveProperty<string> GamepadInputScheme { get; private set; } = new ReactiveProperty<string>();

        private CompositeDisposable disposable = new CompositeDisposable();
        public bool IsActive { get; set; } = true;

        public DeviceManager(PlayerInput playerInput)
        {
            this.playerInput = playerInput;
            playerInput.Enable();

            playerInput.Player.Get().actions
                .Select(item => Observable.FromEvent<InputAction.CallbackContext>(action => item.performed += action, action => item.performed -= action))
                .Merge()
                .Where(_ => IsActive)
                .Subscribe(
                    ctx =>
                    {
                        // Every press is published, including presses from the device already
                        // tracked.
                        OnAnyInputPress.OnNext(ctx);
                        if (ctx.control.device == null || ctx.control.device == InputDevice.Value)
                        {
                            return;
                        }

                        InputControlScheme scheme = GetScheme(ctx);
                        // A new device whose scheme has the same name as the current one is
                        // ignored, so InputDevice keeps the earlier device.
                        if (InputControlScheme.Value.name == scheme.name)
                        {
                            return;
                        }

                        // The device is set before the scheme, so InputControlScheme subscribers
                        // already see the new device.
                        InputDevice.Value = ctx.control.device;
                        InputControlScheme.Value = scheme;
                    })
                .AddTo(disposable);
        }

        public InputControlScheme GetScheme(InputAction.CallbackContext ctx) {
            // InputControlScheme is a struct, so when nothing matches this yields a default with a
            // null name, which the check below catches.
            InputControlScheme scheme =
                playerInput.controlSchemes.FirstOrDefault(x =>
                    x.deviceRequirements.Any(d => d.controlPath.Contains(ctx.control.device.name)));

            // For example, a device name containing "XInput" gives "XInput"; a name with no
            // keyword gives null.
            string nearestDevice = devicesKeys.FirstOrDefault(x => ctx.control.device.name.Contains(x));
            if (string.IsNullOrEmpty(scheme.name))
            {
                if (nearestDevice != null) {
                    scheme = playerInput.controlSchemes.FirstOrDefault(scheme =>
                        scheme.deviceRequirements.Any(d => d.controlPath.Contains(nearestDevice)));

                    if (string.IsNullOrEmpty(scheme.name)) {
                        scheme = playerInput.controlSchemes.FirstOrDefault(scheme => scheme.name == nearestDevice);
                    }
                } else {
                    // A bare scheme named Xbox with no device requirements, built here rather than
                    // taken from playerInput.
                    scheme = new InputControlScheme(DefaultScheme);
                }
            }

            return scheme;
        }

        public void SetScheme(string scheme)
        {
            GamepadInputScheme.Value = scheme;
        }

        public void Dispose() {
            disposable?.Dispose();
        }

        public bool IsKeyboardAndMouse() {
            if (InputDevice.Value == null) {
                return false;
            }

            // Device names are wrapped as "<Name>" and compared exactly with control paths, unlike
            // the substring match in GetScheme.
            string currentDevice = "<" + InputDevice.Value.name + ">";
            InputControlScheme scheme =
                playerInput.controlSchemes.FirstOrDefault(s => s.deviceRequirements.Any(
                    d => d.controlPath == currentDevice));

            return scheme.name == KeyboardAndMouse;
        }
    }
}
