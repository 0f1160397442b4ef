// Stand-in for Unity's Input System: controls and devices as plain holders (Gamepad/Keyboard/Mouse.current are null until a
// test or the host adds or sets a device), and InputSystem with its device list, onDeviceChange and onAnyButtonPress.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Subjects;
using StandIn;
using UnityEngine.InputSystem.Utilities;

namespace UnityEngine.InputSystem
{
    public enum InputDeviceChange { Added = 0, Removed = 1, Disconnected = 2, Reconnected = 3, Enabled = 4, Disabled = 5, UsageChanged = 6, ConfigurationChanged = 7, SoftReset = 8, HardReset = 9 }

    public class InputControl
    {
        public InputControl(string path, InputDevice device = null)
        {
            this.path = path ?? "";
            this.device = device;
            int slash = this.path.LastIndexOf('/');
            name = slash >= 0 ? this.path.Substring(slash + 1) : this.path.Trim('<', '>');
            displayName = shortDisplayName = InputBinding.Words(name);
        }

        public string name { get; protected set; }
        public string path { get; }
        public string displayName { get; set; }
        public string shortDisplayName { get; set; }
        public string layout { get; protected set; } = "Button";
        public InputDevice device { get; }
        public override string ToString() => $"{layout}:{path}";
    }

    public class InputDevice : InputControl
    {
        private readonly Dictionary<string, InputControl> children = new Dictionary<string, InputControl>(StringComparer.OrdinalIgnoreCase);

        public InputDevice() : this(null) { }
        public InputDevice(string name) : base("/" + (name ?? "InputDevice"), null)
        {
            layout = GetType().Name;
            this.name = name ?? layout;
        }

        public int deviceId { get; internal set; }

        /// <summary>The control at the path below the device ("leftStick/up"), made on first use.</summary>
        public InputControl GetChildControl(string path)
        {
            // Any path gives a control here, made on first use with the Button layout and cached
            // per path with case ignored; Unity's GetChildControl throws when the device has no
            // such control, and its controls carry their real layouts.
            if (!children.TryGetValue(path, out var c)) children[path] = c = new InputControl($"/{name}/{path}", this);
            return c;
        }

        public virtual void MakeCurrent() { }
    }

    public class Gamepad : InputDevice
    {
        public Gamepad() : this(null) { }
        public Gamepad(string name) : base(name ?? "Gamepad") { }
        /// <summary>
        /// Publicly settable here; in Unity, current has no public setter and changes only through
        /// MakeCurrent or device activity.
        /// </summary>
        public static Gamepad current { get; set; }
        public override void MakeCurrent() => current = this;
    }

    public class Keyboard : InputDevice
    {
        public Keyboard() : this(null) { }
        public Keyboard(string name) : base(name ?? "Keyboard") { }
        public static Keyboard current { get; set; }
        public override void MakeCurrent() => current = this;
    }

    public class Mouse : InputDevice
    {
        public Mouse() : this(null) { }
        public Mouse(string name) : base(name ?? "Mouse") { }
        public static Mouse current { get; set; }
        public override void MakeCurrent() => current = this;
    }

    public static class InputSystem
    {
        internal static readonly List<InputDevice> deviceList = new List<InputDevice>();
        private static readonly Subject<InputControl> anyButton = new Subject<InputControl>();
        private static int nextDeviceId;

        static InputSystem() => Engine.Resetting += () =>
        {
            deviceList.Clear();
            onDeviceChange = null;
            Gamepad.current = null; Keyboard.current = null; Mouse.current = null;
        };

        public static event Action<InputDevice, InputDeviceChange> onDeviceChange;
        public static ReadOnlyArray<InputDevice> devices => new ReadOnlyArray<InputDevice>(deviceList.ToArray());
        public static IObservable<InputControl> onAnyButtonPress => anyButton;

        public static TDevice AddDevice<TDevice>(string name = null) where TDevice : InputDevice, new()
        {
            var d = name != null ? (TDevice)Activator.CreateInstance(typeof(TDevice), name) : new TDevice();
            AddDevice(d);
            return d;
        }

        public static void AddDevice(InputDevice device)
        {
            if (device == null || deviceList.Contains(device)) return;
            device.deviceId = ++nextDeviceId;
            deviceList.Add(device);
            device.MakeCurrent();
            onDeviceChange?.Invoke(device, InputDeviceChange.Added);
        }

        /// <summary>True when the device is the one the path's "&lt;Layout&gt;" names: by its class (and base classes), its layout or its name.</summary>
        internal static bool Matches(InputDevice device, string path)
        {
            var layout = Layout(path);
            if (layout == null || device == null) return false;
            if (layout == "*") return true;
            for (var t = device.GetType(); t != typeof(InputControl) && t != null; t = t.BaseType)
                if (string.Equals(t.Name, layout, StringComparison.OrdinalIgnoreCase)) return true;
            // A device also matches when its name or layout only starts with the bracketed text;
            // Unity's path matching goes by layout and base layouts, not by a name prefix.
            return device.name.StartsWith(layout, StringComparison.OrdinalIgnoreCase) || device.layout.StartsWith(layout, StringComparison.OrdinalIgnoreCase);
        }

        private static string Layout(string path)
        {
            if (string.IsNullOrEmpty(path)) return null;
            if (path == "*" || path.StartsWith("*/")) return "*";
            if (path[0] != '<') return null;
            int end = path.IndexOf('>');
            return end > 1 ? path.Substring(1, end - 1) : null;
        }

        /// <summary>The controls of the added devices that a binding path such as "&lt;Gamepad&gt;/buttonSouth" names.</summary>
        internal static IEnumerable<InputControl> Resolve(string path)
        {
            if (Layout(path) == null) yield break;
            int slash = path.IndexOf('/');
            var rest = slash >= 0 ? path.Substring(slash + 1) : null;
            foreach (var d in deviceList.ToList())
                if (Matches(d, path)) yield return rest == null ? d : d.GetChildControl(rest);
        }

        internal static void AnyButtonPressed(InputControl control) => anyButton.OnNext(control);
    }
}
