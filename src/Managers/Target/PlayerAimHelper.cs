/*
 * Decides whether aim assistance applies by comparing the dot product of the look and target
 * directions with a threshold. The threshold follows the current input device, and the mouse uses
 * a stricter one than a gamepad.
 */
using System;
using UniRx;
using UnityEngine;
using Zenject;

namespace Managers.Target
{
    public class PlayerAimHelper : IAimHelper, IDisposable
    {
        private IDisposable disposable;
        private float aimHelp;
        private PlayerStateBehaviour player;

        private const float aimHelpGamepad = 0.85f;
        private const float aimHelpMouse = 0.95f;

        [Inject]
        private void Init(PlayerStateBehaviour player, PlayerInputManager playerInputManager)
        {
            this.player = player;
            // StartWith feeds in the current device, so the threshold is set at once rather than
            // on the first device change.
            disposable = playerInputManager.CurrentDeviceType.StartWith(playerInputManager.CurrentDeviceType.Value).Subscribe(device =>
            {
                if (device == PlayerInputManager.DeviceType.KeyboardAndMouse)
                    aimHelp = aimHelpMouse;
                else
                    aimHelp = aimHelpGamepad;
            });
        }

        public bool IsUseHelp(Vector2 targetDirection, Vector2 lookDirection)
        {
            // For unit vectors the dot product is the cosine of the angle between them: 0.95
            // allows about 18 degrees and 0.85 about 32. Before Init, aimHelp is 0, so anything
            // within 90 degrees passes.
            return Vector2.Dot(lookDirection, targetDirection) > aimHelp;
        }

        public void Dispose()
        {
            disposable?.Dispose();
        }
    }
}
