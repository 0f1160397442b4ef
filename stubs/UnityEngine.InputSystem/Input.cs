// The Input System stand-in's driving class, outside Unity's API: what a player's device would send to the actions —
// values, presses and releases. For the tests and the host.
using UnityEngine;
using UnityEngine.InputSystem;
using System.Linq;

namespace StandIn
{
    public static class Input
    {
        /// <summary>The control a value comes from: the one at the path, else the action's first bound control, else one made from its first binding.</summary>
        private static InputControl ControlFor(InputAction action, string path)
        {
            if (path != null) return InputSystem.Resolve(path).FirstOrDefault() ?? new InputControl(path, DeviceFor(path));
            var c = action.controls.FirstOrDefault();
            if (c != null) return c;
            var b = action.bindingList.FirstOrDefault(x => !x.isComposite && x.effectivePath != null && x.effectivePath.StartsWith("<"));
            return b.effectivePath != null ? new InputControl(b.effectivePath, DeviceFor(b.effectivePath)) : null;
        }

        /// <summary>An added device of the path's layout, or a detached one of that layout (a Gamepad, Keyboard or Mouse when the name says so).</summary>
        private static InputDevice DeviceFor(string path)
        {
            var found = InputSystem.devices.FirstOrDefault(d => InputSystem.Matches(d, path));
            if (found != null) return found;
            var layout = path.StartsWith("<") && path.IndexOf('>') > 1 ? path.Substring(1, path.IndexOf('>') - 1) : "InputDevice";
            if (layout.Contains("Keyboard")) return new Keyboard(layout);
            if (layout.Contains("Mouse")) return new Mouse(layout);
            if (layout.Contains("Gamepad") || layout.Contains("Controller") || layout.Contains("Joystick")) return new Gamepad(layout);
            return new InputDevice(layout);
        }

        /// <summary>Sets the action's value as a control would (a float, bool, Vector2 ...): started/performed/canceled follow its type.</summary>
        public static void SetValue<T>(InputAction action, T value, string controlPath = null) => action.Receive(value, ControlFor(action, controlPath));

        /// <summary>Presses the action's button (value 1): started and performed.</summary>
        public static void Press(InputAction action, string controlPath = null) => SetValue(action, 1f, controlPath);

        /// <summary>Releases the action's button (value 0): canceled.</summary>
        public static void Release(InputAction action, string controlPath = null) => SetValue(action, 0f, controlPath);

        /// <summary>Press and release in one go, as a tap.</summary>
        public static void Tap(InputAction action, string controlPath = null) { Press(action, controlPath); Release(action, controlPath); }
    }
}
