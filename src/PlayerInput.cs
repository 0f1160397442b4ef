/*
 * Builds the game's input action asset at construction from two static tables, one row per action.
 * The IInputActionCollection2 members all forward to that asset, and the typed Player and UI
 * accessors look actions up by name. BuildJson turns each row into an action and its bindings and
 * adds one control scheme per device group. Id hashes names into stable Guids, so two instances
 * built from the same tables carry identical ids.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using UnityEngine.InputSystem;
using UnityEngine.InputSystem.Utilities;

/// <summary>
/// The game's input actions, in the shape of the class Unity generates from PlayerInput.inputactions: the asset (built
/// with <see cref="InputActionAsset.FromJson"/>), the "Player" and "UI" maps with an accessor per action, and the control
/// schemes "Keyboard and mouse", "Xbox", "PlayStation" and "Switch". Every binding belongs to one scheme (its group), and
/// the maps, actions and bindings have fixed ids, so that saved binding overrides load into a new instance.
/// </summary>
public partial class @PlayerInput : IInputActionCollection2, IDisposable
{
    /// <summary>
    /// This string is both the scheme name and the binding group of every keyboard or mouse
    /// binding, and that shared group is how a group mask picks out this scheme.
    /// </summary>
    private const string KeyboardAndMouse = "Keyboard and mouse";

    /// <summary>The gamepad schemes and the device layout of their bindings.</summary>
    private static readonly (string scheme, string layout)[] Gamepads =
    {
        ("Xbox", "<XInputController>"), ("PlayStation", "<DualShockGamepad>"), ("Switch", "<SwitchProControllerHID>")
    };

    /// <summary>Per map: action, type, expected control type, keyboard-and-mouse path, gamepad control.</summary>
    private static readonly (string map, string[][] actions)[] Maps =
    {
        ("Player", new[]
        {
            new[] { "Movement", "Value", "Vector2", null, "leftStick" },
            new[] { "Direction", "Value", "Vector2", null, "rightStick" },
            new[] { "MousePos", "Value", "Vector2", "<Mouse>/position", null },
            new[] { "Up", "Button", "Button", "<Keyboard>/w", "dpad/up" },
            new[] { "Down", "Button", "Button", "<Keyboard>/s", "dpad/down" },
            new[] { "Left", "Button", "Button", "<Keyboard>/a", "dpad/left" },
            new[] { "Right", "Button", "Button", "<Keyboard>/d", "dpad/right" },
            new[] { "Attack", "Button", "Button", "<Mouse>/leftButton", "buttonWest" },
            new[] { "Attack2", "Button", "Button", "<Keyboard>/q", "buttonNorth" },
            new[] { "AltAttack", "Button", "Button", "<Mouse>/leftButton", "rightTrigger" },
            new[] { "Aim", "Value", "", "<Mouse>/rightButton", "leftTrigger" },
            new[] { "Shield", "Value", "", "<Mouse>/rightButton", "leftTrigger" },
            new[] { "Dash", "Button", "Button", "<Keyboard>/space", "buttonSouth" },
            new[] { "Action", "Button", "Button", "<Keyboard>/e", "buttonEast" },
            new[] { "UseItem", "Button", "Button", "<Keyboard>/r", "rightShoulder" },
            new[] { "Parry", "Button", "Button", "<Keyboard>/leftShift", "leftShoulder" },
            new[] { "Inventory", "Button", "Button", "<Keyboard>/tab", "select" },
        }),
        ("UI", new[]
        {
            new[] { "Apply", "Button", "Button", "<Keyboard>/enter", "buttonSouth" },
            new[] { "Close", "Button", "Button", "<Keyboard>/escape", "buttonEast" },
            new[] { "Pause", "Button", "Button", "<Keyboard>/escape", "start" },
            new[] { "Additional", "Button", "Button", "<Keyboard>/f", "buttonNorth" },
        }),
    };

    public InputActionAsset asset { get; }

    public @PlayerInput()
    {
        // The JSON is built once per instance and parsed right away; the maps are then looked up
        // by the names the Maps table gave them.
        asset = InputActionAsset.FromJson(BuildJson());
        // With throwIfNotFound, a map name missing from the table makes construction fail at once
        // instead of leaving a null field behind.
        m_Player = asset.FindActionMap("Player", throwIfNotFound: true);
        m_UI = asset.FindActionMap("UI", throwIfNotFound: true);
    }

    /// <summary>
    /// Every map and action obtained from this instance belongs to the destroyed asset, so none of
    /// them is usable after Dispose.
    /// </summary>
    public void Dispose() => UnityEngine.Object.Destroy(asset);

    /// <summary>
    /// Each binding carries exactly one group, so a mask such as InputBinding.MaskByGroup("Xbox")
    /// leaves only that scheme's bindings active.
    /// </summary>
    public InputBinding? bindingMask { get => asset.bindingMask; set => asset.bindingMask = value; }
    public ReadOnlyArray<InputDevice>? devices { get => asset.devices; set => asset.devices = value; }
    public ReadOnlyArray<InputControlScheme> controlSchemes => asset.controlSchemes;
    public IEnumerable<InputBinding> bindings => asset.bindings;
    public bool Contains(InputAction action) => asset.Contains(action);
    public IEnumerator<InputAction> GetEnumerator() => asset.GetEnumerator();
    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    public void Enable() => asset.Enable();
    public void Disable() => asset.Disable();
    public InputAction FindAction(string actionNameOrId, bool throwIfNotFound = false) => asset.FindAction(actionNameOrId, throwIfNotFound);
    public int FindBinding(InputBinding bindingMask, out InputAction action) => asset.FindBinding(bindingMask, out action);

    // Player
    private readonly InputActionMap m_Player;
    /// <summary>
    /// A new struct is made on every read; it holds only the wrapper, so it is cheap and every copy
    /// sees the same map.
    /// </summary>
    public PlayerActions @Player => new PlayerActions(this);

    public struct PlayerActions
    {
        private readonly @PlayerInput m_Wrapper;
        public PlayerActions(@PlayerInput wrapper) { m_Wrapper = wrapper; }
        /// <summary>
        /// Each accessor below resolves its action by name in the Player map on every read, so the
        /// names must match the table rows exactly.
        /// </summary>
        private InputAction this[string name] => m_Wrapper.m_Player[name];
        public InputAction @Movement => this["Movement"];
        public InputAction @Direction => this["Direction"];
        public InputAction @MousePos => this["MousePos"];
        public InputAction @Up => this["Up"];
        public InputAction @Down => this["Down"];
        public InputAction @Left => this["Left"];
        public InputAction @Right => this["Right"];
        public InputAction @Attack => this["Attack"];
        public InputAction @Attack2 => this["Attack2"];
        public InputAction @AltAttack => this["AltAttack"];
        public InputAction @Aim => this["Aim"];
        public InputAction @Shield => this["Shield"];
        public InputAction @Dash => this["Dash"];
        public InputAction @Action => this["Action"];
        public InputAction @UseItem => this["UseItem"];
        public InputAction @Parry => this["Parry"];
        public InputAction @Inventory => this["Inventory"];
        public InputActionMap Get() => m_Wrapper.m_Player;
        public void Enable() => Get().Enable();
        public void Disable() => Get().Disable();
        public bool enabled => Get().enabled;
        public static implicit operator InputActionMap(PlayerActions set) => set.Get();
    }

    // UI
    private readonly InputActionMap m_UI;
    public UIActions @UI => new UIActions(this);

    public struct UIActions
    {
        private readonly @PlayerInput m_Wrapper;
        public UIActions(@PlayerInput wrapper) { m_Wrapper = wrapper; }
        public InputAction @Apply => m_Wrapper.m_UI["Apply"];
        public InputAction @Close => m_Wrapper.m_UI["Close"];
        public InputAction @Pause => m_Wrapper.m_UI["Pause"];
        public InputAction @Additional => m_Wrapper.m_UI["Additional"];
        public InputActionMap Get() => m_Wrapper.m_UI;
        public void Enable() => Get().Enable();
        public void Disable() => Get().Disable();
        public bool enabled => Get().enabled;
        public static implicit operator InputActionMap(UIActions set) => set.Get();
    }

    /// <summary>The .inputactions JSON of the tables above.</summary>
    private static string BuildJson()
    {
        // The output follows the .inputactions layout: an object with the asset name, then a maps
        // array, then a controlSchemes array.
        var json = new StringBuilder("{\"name\":\"PlayerInput\",\"maps\":[");
        for (int m = 0; m < Maps.Length; m++)
        {
            var (map, actions) = Maps[m];
            var bindings = new List<string>();
            // A comma goes before every map after the first; the map's id hashes only its name, as
            // in Id("Player").
            json.Append(m > 0 ? "," : "").Append($"{{\"name\":\"{map}\",\"id\":\"{Id(map)}\",\"actions\":[");
            for (int a = 0; a < actions.Length; a++)
            {
                var (name, type, controlType, keyboardPath, gamepadControl) =
                    (actions[a][0], actions[a][1], actions[a][2], actions[a][3], actions[a][4]);
                // Each action gets an id from its map and name, with empty processors and
                // interactions.
                json.Append(a > 0 ? "," : "").Append($"{{\"name\":\"{name}\",\"type\":\"{type}\",\"id\":\"{Id(map, name)}\"," +
                                                     $"\"expectedControlType\":\"{controlType}\",\"processors\":\"\",\"interactions\":\"\"}}");
                // A null cell means no binding for that device family, while a gamepad control
                // fans out to all three layouts. Attack, for instance, gets four bindings:
                // <Mouse>/leftButton in "Keyboard and mouse", then <XInputController>/buttonWest,
                // <DualShockGamepad>/buttonWest and <SwitchProControllerHID>/buttonWest in Xbox,
                // PlayStation and Switch. MousePos gets one binding and Movement gets three.
                if (keyboardPath != null) bindings.Add(Binding(map, name, keyboardPath, KeyboardAndMouse));
                if (gamepadControl != null)
                    foreach (var (scheme, layout) in Gamepads)
                        bindings.Add(Binding(map, name, layout + "/" + gamepadControl, scheme));
            }
            // Bindings are collected while the actions are written and are emitted after them, in
            // action order; then the map object is closed.
            json.Append("],\"bindings\":[").Append(string.Join(",", bindings)).Append("]}");
        }

        // The keyboard-and-mouse scheme requires both devices; each gamepad scheme after it
        // requires only its own layout.
        json.Append("],\"controlSchemes\":[")
            .Append($"{{\"name\":\"{KeyboardAndMouse}\",\"bindingGroup\":\"{KeyboardAndMouse}\",\"devices\":[" +
                    "{\"devicePath\":\"<Keyboard>\",\"isOptional\":false,\"isOR\":false}," +
                    "{\"devicePath\":\"<Mouse>\",\"isOptional\":false,\"isOR\":false}]}");
        foreach (var (scheme, layout) in Gamepads)
            json.Append($",{{\"name\":\"{scheme}\",\"bindingGroup\":\"{scheme}\",\"devices\":[" +
                        $"{{\"devicePath\":\"{layout}\",\"isOptional\":false,\"isOR\":false}}]}}");
        return json.Append("]}").ToString();
    }

    /// <summary>
    /// The binding id includes the group, so one action's four bindings get four distinct ids; the
    /// binding names its action by plain name, which the parser resolves within the same map.
    /// </summary>
    private static string Binding(string map, string action, string path, string group) =>
        $"{{\"name\":\"\",\"id\":\"{Id(map, action, group)}\",\"path\":\"{path}\",\"interactions\":\"\",\"processors\":\"\"," +
        $"\"groups\":\"{group}\",\"action\":\"{action}\",\"isComposite\":false,\"isPartOfComposite\":false}}";

    /// <summary>A fixed id made from the names, the same in every run.</summary>
    private static Guid Id(params string[] names)
    {
        // MD5 yields exactly the 16 bytes the Guid constructor takes, and the same joined names
        // always give the same hash, unlike Guid.NewGuid. The "PlayerInput/" prefix and the "/"
        // separator keep ("Player","Dash") apart from a single name "PlayerDash".
        using var md5 = MD5.Create();
        return new Guid(md5.ComputeHash(Encoding.UTF8.GetBytes("PlayerInput/" + string.Join("/", names))));
    }
}
