// Stand-in for Unity's Input System UI module (UnityEngine.InputSystem.UI): a plain component holding its actions asset;
// with no asset set it takes the default UI actions (Navigate, Submit, Cancel, Point, Click, ...).
using System.Linq;
using UnityEngine.EventSystems;

namespace UnityEngine.InputSystem.UI
{
    public class InputSystemUIInputModule : BaseInputModule
    {
        [SerializeField] private InputActionAsset m_ActionsAsset;

        public InputActionAsset actionsAsset
        {
            get { if (m_ActionsAsset == null) AssignDefaultActions(); return m_ActionsAsset; }
            set => m_ActionsAsset = value;
        }

        /// <summary>The default UI actions, as the Input System's DefaultInputActions asset has them.</summary>
        public void AssignDefaultActions()
        {
            // Only the keyboard, mouse and gamepad parts of Unity's default UI actions are built;
            // Unity's asset also has tracked-device actions and Touch, Joystick and XR schemes
            // with their bindings.
            var asset = ScriptableObject.CreateInstance<InputActionAsset>();
            asset.name = "DefaultInputActions";
            var ui = asset.AddActionMap("UI");
            var navigate = ui.AddAction("Navigate", InputActionType.PassThrough);
            foreach (var parts in new[] { new[] { "w", "s", "a", "d" }, new[] { "upArrow", "downArrow", "leftArrow", "rightArrow" } })
            {
                navigate.AddBinding(new InputBinding("2DVector", name: "Keyboard") { isComposite = true });
                var names = new[] { "up", "down", "left", "right" };
                for (int i = 0; i < 4; i++)
                    navigate.AddBinding(new InputBinding("<Keyboard>/" + parts[i], groups: "Keyboard&Mouse", name: names[i]) { isPartOfComposite = true });
            }
            navigate.AddBinding(new InputBinding("<Gamepad>/leftStick", groups: "Gamepad"));
            navigate.AddBinding(new InputBinding("<Gamepad>/dpad", groups: "Gamepad"));
            Bind(ui.AddAction("Submit", InputActionType.Button), "*/{Submit}");
            Bind(ui.AddAction("Cancel", InputActionType.Button), "*/{Cancel}");
            Bind(ui.AddAction("Point", InputActionType.PassThrough), "<Mouse>/position");
            Bind(ui.AddAction("Click", InputActionType.PassThrough), "<Mouse>/leftButton");
            Bind(ui.AddAction("ScrollWheel", InputActionType.PassThrough), "<Mouse>/scroll");
            Bind(ui.AddAction("MiddleClick", InputActionType.PassThrough), "<Mouse>/middleButton");
            Bind(ui.AddAction("RightClick", InputActionType.PassThrough), "<Mouse>/rightButton");
            asset.AddControlScheme(new InputControlScheme("Keyboard&Mouse", new[] { Need("<Keyboard>"), Need("<Mouse>") }));
            asset.AddControlScheme(new InputControlScheme("Gamepad", new[] { Need("<Gamepad>") }));
            m_ActionsAsset = asset;
        }

        private static void Bind(InputAction action, string path) => action.AddBinding(new InputBinding(path));
        private static InputControlScheme.DeviceRequirement Need(string path) => new InputControlScheme.DeviceRequirement { controlPath = path };

        protected override void OnEnable() => actionsAsset.Enable();
        protected override void OnDisable() { if (m_ActionsAsset != null) m_ActionsAsset.Disable(); }
    }
}
