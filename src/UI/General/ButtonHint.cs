/*
 * Shows an on-screen input prompt for one input action or a chain of actions, as sprite images, as
 * button-name text, or both. Zenject injects the device manager, hint settings, player input and
 * players manager, and copies the serialized action into the active action. Start then subscribes
 * to device changes, gamepad scheme changes and player changes, each of which calls Refresh;
 * localization changes do the same while the component is enabled. Refresh rebuilds the prompt
 * from scratch every time: it destroys the images it made before, creates new ones, then picks
 * button names from the gamepad scheme, the current device or a device-independent lookup.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Custom;
using Lean.Localization;
using Managers;
using Sirenix.OdinInspector;
using TMPro;
using UniRx;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UI;
using Zenject;

namespace UI.General
{
    public class ButtonHint : MonoBehaviour
    {
        /// <summary>
        /// Root object that SetVisible switches on and off.
        /// </summary>
        [SerializeField] private GameObject hint;
        [SerializeField] private TextMeshProUGUI text;
        [SerializeField] private TextMeshProUGUI infoText;
        /// <summary>
        /// When true, selectedMultipleInputActions is used and the button names are joined with
        /// "+"; when false, only the active single action is shown.
        /// </summary>
        [SerializeField] private bool isMultiple;
        [SerializeField] private bool isUseSprite;
        [SerializeField] private string selectedInputAction;
        [SerializeField] private List<string> selectedMultipleInputActions;
        [SerializeField] private bool limitCharacters;
        /// <summary>
        /// Only applies when limitCharacters is set; any negative value leaves the text untouched.
        /// </summary>
        [SerializeField, Header("-1 для бесконечности")] private int maxCharactersCount = -1;

        public List<string> SelectedMultipleInputActions => selectedMultipleInputActions;
        /// <summary>
        /// Emitted at the very start of each Refresh, before the previous images are destroyed.
        /// </summary>
        public Subject<Unit> OnRefreshStart = new Subject<Unit>();

        /// <summary>
        /// Images created by the last Refresh; this component owns them and destroys them on the
        /// next one.
        /// </summary>
        private List<GameObject> images = new List<GameObject>();
        private ScrObj.HintsSettings hintsSettings;
        private DeviceManager deviceManager;
        private PlayersManager playersManager;
        private PlayerInput playerInput;

        /// <summary>
        /// Action used in single mode; it starts as selectedInputAction and can be replaced by
        /// SetOvveride.
        /// </summary>
        private string inputAction;

        [Inject]
        private void Init(DeviceManager deviceManager, ScrObj.HintsSettings hintsSettings, PlayerInput playerInput, PlayersManager playersManager)
        {
            this.deviceManager = deviceManager;
            this.hintsSettings = hintsSettings;
            this.playerInput = playerInput;
            this.playersManager = playersManager;

            // Set during injection so the first Refresh in Start already has an action to look up.
            inputAction = selectedInputAction;
        }

        public virtual void Start()
        {
            deviceManager.InputDevice.Subscribe((InputDevice _) => Refresh(playerInput)).AddTo(this);
            deviceManager.GamepadInputScheme.Subscribe((string _) => Refresh(playerInput)).AddTo(this);

            // Initial refresh, so the hint is filled in before any of the watched values changes.
            Refresh(playerInput);

            playersManager.OnPlayerChanged.Subscribe((PlayerStateBehaviour _) => Refresh(playerInput)).AddTo(this);
        }

        public void SetHintInfo(string info)
        {
            infoText.text = info;
        }

        public virtual void SetVisible(bool value)
        {
            hint.SetActive(value);
        }

        public void Refresh(PlayerInput playerInput)
        {
            OnRefreshStart.OnNext(Unit.Default);

            // DestroyImmediate removes the old images at once, so only the new set exists under
            // this object within the same frame.
            images.ForEach(DestroyImmediate);
            images.Clear();

            if (isUseSprite)
            {
                // Single mode yields one sprite for the active action; multiple mode yields one
                // per listed action, in list order. This lookup does not depend on the device.
                IEnumerable<Sprite> sprites = !isMultiple
                    ? new[] { hintsSettings.FindSettings(inputAction, playerInput).Sprite }
                    : SelectedMultipleInputActions.Select(x => hintsSettings.FindSettings(x, playerInput).Sprite);

                foreach (Sprite sprite in sprites)
                {
                    // SetParent keeps world scale by default, so the local scale is reset to one
                    // afterwards to stop the parent's scale from shrinking or stretching the
                    // image.
                    var image = new GameObject("ButtonImage").AddComponent<Image>();
                    image.sprite = sprite;
                    image.transform.SetParent(transform);
                    image.transform.localScale = Vector3.one;
                    images.Add(image.gameObject);
                }
            }

            // Three cases: a device that is not keyboard and mouse with a non-empty gamepad scheme
            // name uses the scheme; any other device uses the device itself; no device, or no
            // manager, falls back to FindSettings.
            if (deviceManager?.InputDevice.Value != null)
            {
                if (!deviceManager.IsKeyboardAndMouse() && deviceManager.GamepadInputScheme.Value?.Length > 0)
                {
                    text.text = isMultiple
                        ? string.Join("+", SelectedMultipleInputActions.Select(x => hintsSettings
                            .GetSettingsFor(x, playerInput, deviceManager.GamepadInputScheme.Value).GetButtonName()))
                        : hintsSettings.GetSettingsFor(inputAction, playerInput, deviceManager.GamepadInputScheme.Value).GetButtonName();
                    // Truncation is repeated here because this branch returns early and never
                    // reaches the final one.
                    if (limitCharacters && maxCharactersCount >= 0)
                        text.text = text.text.Substring(0, System.Math.Min(maxCharactersCount, text.text.Length));
                    return;
                }
                text.text = isMultiple
                    ? string.Join("+", SelectedMultipleInputActions.Select(x => hintsSettings
                        .GetSettingsFor(x, playerInput, deviceManager.InputDevice.Value).GetButtonName()))
                    : hintsSettings.GetSettingsFor(inputAction, playerInput, deviceManager.InputDevice.Value).GetButtonName();

            }
            else
            {
                text.text = isMultiple
                   ? string.Join("+", SelectedMultipleInputActions.Select(x => hintsSettings
                       .FindSettings(x, playerInput).GetButtonName()))
                   : hintsSettings.FindSettings(inputAction, playerInput).GetButtonName();
            }

            // Math.Min keeps Substring within the string, so a limit longer than the text leaves
            // it whole; for example, a limit of 2 turns "LB+RB" into "LB".
            if (limitCharacters && maxCharactersCount >= 0)
                text.text = text.text.Substring(0, System.Math.Min(maxCharactersCount, text.text.Length));
        }

        private static IEnumerable GetInputActions()
        {
            return new PlayerInput().bindings.Select(x => x.action).Distinct().Select(x => new ValueDropdownItem(x, x));
        }

        private void OnEnable()
        {
            // Subscribing only while enabled means disabled hints are not refreshed on a language
            // change; OnDisable removes the same handler.
            LeanLocalization.OnLocalizationChanged += UpdateLocalization;
        }

        private void OnDisable()
        {
            LeanLocalization.OnLocalizationChanged -= UpdateLocalization;
        }

        private void UpdateLocalization()
        {
            Refresh(playerInput);
        }

        public void SetOvveride(string newAction)
        {
            // Changes only the action used in single mode; the text and sprites keep showing the
            // previous action until the next Refresh.
            inputAction = newAction;
        }

        public void ResetOvveride()
        {
            inputAction = selectedInputAction;
        }

        public void UpdateText() {}

        /// <summary>
        /// Builds copies of the injected prefab through the container, so each new hint receives
        /// its Init injection; the first overload places the copy under a parent at a position with
        /// no rotation.
        /// </summary>
        public class Factory : IFactory<Transform, Vector2, ButtonHint>, IFactory<ButtonHint>
        {
            private DiContainer container;
            private ButtonHint prefab;

            [Inject]
            private void Init(DiContainer container, ButtonHint prefab)
            {
                this.container = container;
                this.prefab = prefab;
            }

            public ButtonHint Create(Transform parent, Vector2 position)
            {
                return container.InstantiatePrefabForComponent<ButtonHint>(prefab, position, Quaternion.identity, parent);
            }

            public ButtonHint Create()
            {
                return container.InstantiatePrefabForComponent<ButtonHint>(prefab);
            }
        }
    }
}
