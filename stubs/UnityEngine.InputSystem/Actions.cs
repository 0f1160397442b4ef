// Stand-in for Unity's Input System: InputAction (values, phases and the started/performed/canceled callbacks, driven by
// StandIn.Input from a test or the host), InputActionMap, InputActionAsset (built from the .inputactions JSON that a
// generated wrapper class passes to FromJson), InputActionReference and the action collection interfaces.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;
using StandIn;
using UnityEngine.InputSystem.Utilities;

namespace UnityEngine.InputSystem
{
    /// <summary>
    /// Imitates the Input System's actions so that code can drive them without devices. Values
    /// arrive through Receive, which tracks press state against the 0.5 press and 0.375 release
    /// points, moves the phase and fires the started, performed and canceled handlers through
    /// Raise. Maps and assets only group, enable and look up the actions they hold, and FromJson
    /// fills them from .inputactions text.
    /// </summary>
    public enum InputActionType { Value = 0, Button = 1, PassThrough = 2 }
    public enum InputActionPhase { Disabled = 0, Waiting = 1, Started = 2, Performed = 3, Canceled = 4 }

    public interface IInputActionCollection : IEnumerable<InputAction>
    {
        InputBinding? bindingMask { get; set; }
        ReadOnlyArray<InputDevice>? devices { get; set; }
        ReadOnlyArray<InputControlScheme> controlSchemes { get; }
        bool Contains(InputAction action);
        void Enable();
        void Disable();
    }

    public interface IInputActionCollection2 : IInputActionCollection
    {
        IEnumerable<InputBinding> bindings { get; }
        InputAction FindAction(string actionNameOrId, bool throwIfNotFound = false);
        int FindBinding(InputBinding mask, out InputAction action);
    }

    public sealed class InputAction : IDisposable
    {
        private const float PressPoint = 0.5f, ReleasePoint = 0.375f;
        private static int endedFrame;

        static InputAction()
        {
            Engine.EndOfFrame += () => endedFrame = Time.frameCount;
            Engine.Resetting += () => { endedFrame = 0; initialChecks.Clear(); };
            // Unity's initial state check: in the update after it is enabled, a value action whose control is actuated performs.
            // Of the controls here only the mouse's position is: the pointer rests right of the screen's centre (a guess), where the player faces.
            Engine.Updated += () =>
            {
                foreach (var a in initialChecks.Where(a => a.enabled && a.currentPhase == InputActionPhase.Waiting).ToList())
                    StandIn.Input.SetValue(a, new Vector2(Screen.width * 0.75f, Screen.height / 2f));
                initialChecks.Clear();
            };
        }

        private static readonly List<InputAction> initialChecks = new List<InputAction>();

        /// <summary>The frame an input belongs to: the current one, or the next one when it comes between frames.</summary>
        internal static int Frame => endedFrame == Time.frameCount ? Time.frameCount + 1 : Time.frameCount;

        internal readonly List<InputBinding> bindingList = new List<InputBinding>();
        private InputActionPhase currentPhase = InputActionPhase.Waiting;
        private object value;
        private InputControl control;
        private bool pressed;
        private int pressFrame = -1, releaseFrame = -1, performFrame = -1;

        public InputAction(string name = null, InputActionType type = InputActionType.Value, string binding = null,
            string interactions = null, string processors = null, string expectedControlType = null)
        {
            this.name = name;
            this.type = type;
            this.interactions = interactions;
            this.processors = processors;
            this.expectedControlType = expectedControlType;
            if (binding != null) AddBinding(new InputBinding(binding));
        }

        public string name { get; }
        public InputActionType type { get; }
        public Guid id { get; internal set; } = Guid.NewGuid();
        public string interactions { get; }
        public string processors { get; }
        public string expectedControlType { get; set; }
        public InputActionMap actionMap { get; internal set; }
        public bool enabled { get; private set; }
        public ReadOnlyArray<InputBinding> bindings => new ReadOnlyArray<InputBinding>(bindingList.ToArray());

        /// <summary>The controls of the connected devices that the bindings' effective paths name.</summary>
        public ReadOnlyArray<InputControl> controls =>
            new ReadOnlyArray<InputControl>(bindingList.Where(b => !b.isComposite).SelectMany(b => InputSystem.Resolve(b.effectivePath)).Distinct().ToArray());

        public event Action<CallbackContext> started, performed, canceled;

        internal void AddBinding(InputBinding b)
        {
            if (b.id == Guid.Empty) b.id = Guid.NewGuid();
            b.action = name;
            bindingList.Add(b);
        }

        internal void SetBinding(int index, InputBinding b) => bindingList[index] = b;

        public void Enable()
        {
            if (!enabled && type == InputActionType.Value && bindingList.Any(b => b.effectivePath == "<Mouse>/position")) initialChecks.Add(this);
            enabled = true;
        }

        public void Disable()
        {
            if (!enabled) return;
            if (currentPhase == InputActionPhase.Started || currentPhase == InputActionPhase.Performed)
            {
                value = null;
                Raise(InputActionPhase.Canceled, canceled);
            }
            enabled = false;
            value = null; pressed = false; currentPhase = InputActionPhase.Waiting;
        }

        public void Dispose() => Disable();

        public TValue ReadValue<TValue>() where TValue : struct => Convert<TValue>(enabled ? value : null);

        public override string ToString() => actionMap != null ? $"{actionMap.name}/{name}" : name ?? "<Unnamed>";

        /// <summary>
        /// Unlike Unity, which throws when TValue does not match the control's value type, a
        /// mismatched read here goes through Convert.ChangeType (a bool first becomes 1 or 0) or
        /// quietly gives default.
        /// </summary>
        internal static TValue Convert<TValue>(object v) where TValue : struct
        {
            if (v is TValue t) return t;
            if (v == null) return default;
            if (v is bool b) v = b ? 1f : 0f;
            try { return (TValue)System.Convert.ChangeType(v, typeof(TValue)); }
            catch (Exception) { return default; }
        }

        internal static float Magnitude(object v) => v switch
        {
            null => 0f,
            float f => Math.Abs(f),
            double d => (float)Math.Abs(d),
            int i => Math.Abs(i),
            bool b => b ? 1f : 0f,
            Vector2 v2 => v2.magnitude,
            Vector3 v3 => v3.magnitude,
            _ => 1f
        };

        /// <summary>A new value from a control, as the device would send it: the phase changes and the callbacks follow.</summary>
        internal void Receive(object newValue, InputControl from)
        {
            if (!enabled) return;
            control = from ?? control;
            value = newValue;
            float m = Magnitude(newValue);
            bool wasPressed = pressed;
            pressed = wasPressed ? m >= ReleasePoint : m >= PressPoint;
            if (pressed && !wasPressed) { pressFrame = Frame; if (control != null) InputSystem.AnyButtonPressed(control); }
            if (!pressed && wasPressed) releaseFrame = Frame;

            switch (type)
            {
                case InputActionType.PassThrough:
                    Perform();
                    break;
                case InputActionType.Button:
                    if (m > 0f && currentPhase == InputActionPhase.Waiting) Start();
                    if (pressed && !wasPressed) Perform();
                    else if (m == 0f || (!pressed && wasPressed)) Cancel();
                    break;
                default:
                    if (m == 0f) { Cancel(); break; }
                    if (currentPhase == InputActionPhase.Waiting) Start();
                    Perform();
                    break;
            }
        }

        private void Start()
        {
            currentPhase = InputActionPhase.Started;
            Raise(InputActionPhase.Started, started);
        }

        private void Perform()
        {
            currentPhase = InputActionPhase.Performed;
            performFrame = Frame;
            Raise(InputActionPhase.Performed, performed);
            if (type == InputActionType.PassThrough) currentPhase = InputActionPhase.Waiting;
        }

        private void Cancel()
        {
            if (currentPhase != InputActionPhase.Started && currentPhase != InputActionPhase.Performed) return;
            currentPhase = InputActionPhase.Waiting;
            Raise(InputActionPhase.Canceled, canceled);
        }

        private void Raise(InputActionPhase p, Action<CallbackContext> handlers)
        {
            if (handlers == null) return;
            var ctx = new CallbackContext(this, p, value, control);
            foreach (Action<CallbackContext> h in handlers.GetInvocationList())
            {
                try { h(ctx); }
                catch (Exception e) { Engine.Report(e); }
            }
        }

        public struct CallbackContext
        {
            private readonly object value;

            internal CallbackContext(InputAction action, InputActionPhase phase, object value, InputControl control)
            {
                this.action = action; this.phase = phase; this.value = value; this.control = control;
                // Every callback gets startTime equal to time here, unlike Unity, where a
                // performed or canceled callback carries the time its action started.
                time = startTime = Time.realtimeSinceStartup;
            }

            public InputAction action { get; }
            public InputActionPhase phase { get; }
            public InputControl control { get; }
            public double time { get; }
            public double startTime { get; }
            public TValue ReadValue<TValue>() where TValue : struct => Convert<TValue>(value);
            public object ReadValueAsObject() => value;
            public override string ToString() => $"{{ action={action} phase={phase} value={value} control={control} }}";
        }
    }

    public sealed class InputActionMap : IInputActionCollection2, IDisposable
    {
        internal readonly List<InputAction> actionList = new List<InputAction>();

        public InputActionMap(string name = null) { this.name = name; }

        public string name { get; }
        public Guid id { get; internal set; } = Guid.NewGuid();
        public InputActionAsset asset { get; internal set; }
        public ReadOnlyArray<InputAction> actions => new ReadOnlyArray<InputAction>(actionList.ToArray());
        public IEnumerable<InputBinding> bindings => actionList.SelectMany(a => a.bindingList);
        public ReadOnlyArray<InputControlScheme> controlSchemes => asset != null ? asset.controlSchemes : default;
        /// <summary>
        /// In this stub the mask and device list are only stored and never applied, unlike Unity,
        /// where they limit which bindings the map's actions use; the same holds for the asset's.
        /// </summary>
        public InputBinding? bindingMask { get; set; }
        public ReadOnlyArray<InputDevice>? devices { get; set; }
        public bool enabled => actionList.Any(a => a.enabled);
        public InputAction this[string actionNameOrId] => FindAction(actionNameOrId, true);

        public InputAction AddAction(string name, InputActionType type = InputActionType.Value, string binding = null)
        {
            var a = new InputAction(name, type, binding) { actionMap = this };
            actionList.Add(a);
            return a;
        }

        public InputAction FindAction(string actionNameOrId, bool throwIfNotFound = false)
        {
            var found = actionList.FirstOrDefault(a => string.Equals(a.name, actionNameOrId, StringComparison.OrdinalIgnoreCase) || Matches(a.id, actionNameOrId));
            if (found == null && throwIfNotFound) throw new ArgumentException($"No action '{actionNameOrId}' in '{name}'");
            return found;
        }

        internal static bool Matches(Guid id, string text) => Guid.TryParse(text?.Trim('{', '}'), out var g) && g == id;

        public int FindBinding(InputBinding mask, out InputAction action)
        {
            foreach (var a in actionList)
                for (int i = 0; i < a.bindingList.Count; i++)
                    if (mask.Matches(a.bindingList[i])) { action = a; return i; }
            action = null;
            return -1;
        }

        public bool Contains(InputAction action) => actionList.Contains(action);
        public void Enable() { foreach (var a in actionList) a.Enable(); }
        public void Disable() { foreach (var a in actionList) a.Disable(); }
        public void Dispose() => Disable();
        public IEnumerator<InputAction> GetEnumerator() => actionList.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
        public override string ToString() => asset != null ? $"{asset.name}:{name}" : name;
    }

    public class InputActionAsset : ScriptableObject, IInputActionCollection2
    {
        internal readonly List<InputActionMap> maps = new List<InputActionMap>();
        internal readonly List<InputControlScheme> schemes = new List<InputControlScheme>();

        public ReadOnlyArray<InputControlScheme> controlSchemes => new ReadOnlyArray<InputControlScheme>(schemes.ToArray());
        public IEnumerable<InputBinding> bindings => maps.SelectMany(m => m.bindings);
        public InputBinding? bindingMask { get; set; }
        public ReadOnlyArray<InputDevice>? devices { get; set; }

        public InputActionMap AddActionMap(string name)
        {
            var m = new InputActionMap(name) { asset = this };
            maps.Add(m);
            return m;
        }

        public void AddControlScheme(InputControlScheme scheme) => schemes.Add(scheme);

        public InputActionMap FindActionMap(string nameOrId, bool throwIfNotFound = false)
        {
            var found = maps.FirstOrDefault(m => string.Equals(m.name, nameOrId, StringComparison.OrdinalIgnoreCase) || InputActionMap.Matches(m.id, nameOrId));
            if (found == null && throwIfNotFound) throw new ArgumentException($"Cannot find action map '{nameOrId}' in '{this}'");
            return found;
        }

        /// <summary>An action by name, id, or "Map/Action".</summary>
        public InputAction FindAction(string actionNameOrId, bool throwIfNotFound = false)
        {
            InputAction found = null;
            int slash = actionNameOrId?.IndexOf('/') ?? -1;
            if (slash > 0) found = FindActionMap(actionNameOrId.Substring(0, slash))?.FindAction(actionNameOrId.Substring(slash + 1));
            else foreach (var m in maps) if ((found = m.FindAction(actionNameOrId)) != null) break;
            if (found == null && throwIfNotFound) throw new ArgumentException($"No action '{actionNameOrId}' in '{this}'");
            return found;
        }

        public int FindBinding(InputBinding mask, out InputAction action)
        {
            foreach (var m in maps)
            {
                int i = m.FindBinding(mask, out action);
                if (i >= 0) return i;
            }
            action = null;
            return -1;
        }

        public bool Contains(InputAction action) => maps.Any(m => m.Contains(action));
        public void Enable() { foreach (var m in maps) m.Enable(); }
        public void Disable() { foreach (var m in maps) m.Disable(); }
        public IEnumerator<InputAction> GetEnumerator() => maps.SelectMany(m => m.actionList).GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        /// <summary>Builds an asset from the .inputactions JSON (maps with actions and bindings, control schemes).</summary>
        public static InputActionAsset FromJson(string json)
        {
            var asset = CreateInstance<InputActionAsset>();
            var root = JObject.Parse(json);
            asset.name = (string)root["name"] ?? "";
            foreach (var jm in root["maps"] ?? new JArray())
            {
                var map = asset.AddActionMap((string)jm["name"]);
                if (Guid.TryParse((string)jm["id"], out var mid)) map.id = mid;
                foreach (var ja in jm["actions"] ?? new JArray())
                {
                    var type = Enum.TryParse<InputActionType>((string)ja["type"], out var t) ? t : InputActionType.Value;
                    var a = new InputAction((string)ja["name"], type, null, (string)ja["interactions"], (string)ja["processors"], (string)ja["expectedControlType"]) { actionMap = map };
                    if (Guid.TryParse((string)ja["id"], out var aid)) a.id = aid;
                    map.actionList.Add(a);
                }
                foreach (var jb in jm["bindings"] ?? new JArray())
                {
                    var a = map.FindAction((string)jb["action"]);
                    if (a == null) continue;
                    var b = new InputBinding((string)jb["path"], null, (string)jb["groups"], (string)jb["processors"], (string)jb["interactions"], (string)jb["name"])
                    {
                        isComposite = (bool?)jb["isComposite"] ?? false, isPartOfComposite = (bool?)jb["isPartOfComposite"] ?? false
                    };
                    if (Guid.TryParse((string)jb["id"], out var bid)) b.id = bid;
                    a.AddBinding(b);
                }
            }
            foreach (var js in root["controlSchemes"] ?? new JArray())
                asset.schemes.Add(new InputControlScheme((string)js["name"],
                    (js["devices"] ?? new JArray()).Select(d => new InputControlScheme.DeviceRequirement
                    {
                        controlPath = (string)d["devicePath"], isOptional = (bool?)d["isOptional"] ?? false, isOR = (bool?)d["isOR"] ?? false
                    }), (string)js["bindingGroup"]));
            return asset;
        }
    }

    public class InputActionReference : ScriptableObject
    {
        [SerializeField] private InputActionAsset m_Asset;
        private InputAction m_Action;
        public InputAction action => m_Action;
        /// <summary>
        /// This accepts an action that belongs to no asset and then keeps a null asset, unlike
        /// Unity, whose Set throws unless the action's map sits in an asset. Here action also
        /// returns the stored object as it is, where Unity looks it up in the asset by id.
        /// </summary>
        public void Set(InputAction action) { m_Action = action; m_Asset = action?.actionMap?.asset; }
        public static InputActionReference Create(InputAction action)
        {
            var r = CreateInstance<InputActionReference>();
            r.Set(action);
            return r;
        }
        public static implicit operator InputAction(InputActionReference reference) => reference?.action;
    }
}
