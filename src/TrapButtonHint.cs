/*
 * Shows which control performs an input action, as text and optionally as sprite images. Init
 * stores its collaborators and refreshes the hint now and again whenever the input device, the
 * gamepad scheme or the player changes. While the component is enabled, a localization change also
 * refreshes it. Refresh picks button names from HintsSettings, with different lookups for a
 * gamepad with a scheme, another device, or no device. It joins several actions with "+" and can
 * cut the text to a length. SetOvveride swaps the single action until ResetOvveride restores the
 * serialized one.
 */
using System.Collections.Generic;
using System.Collections;
using System;
using System.Linq;
using ScrObj;
using Managers;
using Models;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UnityEngine.InputSystem;
using Sirenix.OdinInspector;

public class TrapButtonHint : MonoBehaviour {
    [SerializeField]
    private GameObject hint;
    [SerializeField]
    private TextMeshProUGUI text;
    [SerializeField]
    private TextMeshProUGUI infoText;
    [SerializeField]
    private bool isMultiple;
    [SerializeField]
    private bool isUseSprite;
    [SerializeField]
    private string selectedInputAction;
    [SerializeField]
    private List<string> selectedMultipleInputActions;

    public List<string> SelectedMultipleInputActions { get => selectedMultipleInputActions; }

    [SerializeField]
    private bool limitCharacters;
    /// <summary>
    /// Any negative value turns off truncation, because Refresh only cuts the text when the count
    /// is zero or more.
    /// </summary>
    [SerializeField, Header("-1 для бесконечности")]
    private int maxCharactersCount = -1;
    
    private HintsSettings hintsSettings;
    private DeviceManager deviceManager;
    private PlayersManager playersManager;

    private PlayerInput playerInput;
    private string inputAction;
    /// <summary>
    /// Fires at the very start of each Refresh, before the old images are destroyed.
    /// </summary>
    public Subject<Unit> OnRefreshStart = new Subject<Unit>();

    private List<GameObject> images = new List<GameObject>();

    /// <summary>
    /// Refresh reads the fields set here, so this must be called before any refresh can find its
    /// settings.
    /// </summary>
    public void Init(DeviceManager deviceManager, HintsSettings hintsSettings, PlayerInput playerInput, PlayersManager playersManager) {
        this.deviceManager = deviceManager;
        this.hintsSettings = hintsSettings;
        this.playerInput = playerInput;
        this.playersManager = playersManager;

        inputAction = selectedInputAction;

        deviceManager.InputDevice.Subscribe(_ => {
            Refresh(playerInput);
        }).AddTo(this);

        deviceManager.GamepadInputScheme.Subscribe(_ => {
            Refresh(playerInput);
        }).AddTo(this);

        Refresh(playerInput);

        playersManager.OnPlayerChanged.Subscribe(_ => {
            Refresh(playerInput);
        }).AddTo(this);
    }

    public virtual void Start() {
        
    }

    public void SetHintInfo(string info) {
        infoText.text = info;
    }

    public virtual void SetVisible(bool value) {
        hint.SetActive(value);
    }

    public void Refresh(PlayerInput playerInput) {
        OnRefreshStart.OnNext(Unit.Default);
        // DestroyImmediate removes the old images at once, so they are gone before the new ones
        // are parented here.
        images.ForEach(DestroyImmediate);
        images.Clear();
        if (isUseSprite) {
            var sprites = isMultiple ? SelectedMultipleInputActions.Select(x => hintsSettings.FindSettings(x, playerInput).Sprite) : new[] { hintsSettings.FindSettings(inputAction, playerInput).Sprite };
            foreach (var sprite in sprites) {
                var image = new GameObject("ButtonImage").AddComponent<Image>();
                image.sprite = sprite;
                // SetParent keeps world values by default, so the scale is reset to one
                // afterwards.
                image.transform.SetParent(transform);
                image.transform.localScale = Vector3.one;
                images.Add(image.gameObject);
            }
        }
        // Example: actions "Jump" and "Fire" named "A" and "B" give "A+B", and a limit of 2 makes
        // it "A+". Without a device, FindSettings is used with no device argument.
        if (deviceManager?.InputDevice.Value != null) {
            if (!deviceManager.IsKeyboardAndMouse()) {
                // A null or empty scheme makes this false, so the hint falls through to the lookup
                // by device.
                if (deviceManager?.GamepadInputScheme.Value?.Length > 0) {
                    text.text = isMultiple ? string.Join("+", SelectedMultipleInputActions.Select(x => hintsSettings.GetSettingsFor(x, playerInput, deviceManager.GamepadInputScheme.Value).GetButtonName())) : hintsSettings.GetSettingsFor(inputAction, playerInput, deviceManager.GamepadInputScheme.Value).GetButtonName();

                    if (limitCharacters && maxCharactersCount >= 0) {
                        text.text = text.text.Substring(0, Math.Min(maxCharactersCount, text.text.Length));
                    }
                    // Returning here skips the truncation at the end, which has already been done
                    // for this branch.
                    return;
                }
            }
            text.text = isMultiple ? string.Join("+", SelectedMultipleInputActions.Select(x => hintsSettings.GetSettingsFor(x, playerInput, deviceManager.InputDevice.Value).GetButtonName())) : hintsSettings.GetSettingsFor(inputAction, playerInput, deviceManager.InputDevice.Value).GetButtonName();
        } else {
            text.text = isMultiple ? string.Join("+", SelectedMultipleInputActions.Select(x => hintsSettings.FindSettings(x, playerInput).GetButtonName())) : hintsSettings.FindSettings(inputAction, playerInput).GetButtonName();
        }
        if (limitCharacters && maxCharactersCount >= 0) {
            text.text = text.text.Substring(0, Math.Min(maxCharactersCount, text.text.Length));
        }
    }

    /// <summary>
    /// Builds a new input instance and returns each distinct action name from its bindings once, as
    /// a dropdown item whose label and value are the same string.
    /// </summary>
    static IEnumerable GetInputActions() {
        return new PlayerInput().bindings.Select(x => x.action).Distinct().Select(x => new ValueDropdownItem(x, x));
    } 

    /// <summary>
    /// The handler is added on enable and removed on disable, so a disabled or destroyed hint is no
    /// longer refreshed on language change.
    /// </summary>
    private void OnEnable() {
        Lean.Localization.LeanLocalization.OnLocalizationChanged += UpdateLocalization;
    }

    private void OnDisable() {
        Lean.Localization.LeanLocalization.OnLocalizationChanged -= UpdateLocalization;
    }

    private void UpdateLocalization() {
        Refresh(playerInput);
    }

    /// <summary>
    /// Only the single-action paths use this, and it does not refresh by itself, so the text
    /// changes on the next Refresh.
    /// </summary>
    public void SetOvveride(string newAction) {
        inputAction = newAction;
    }

    public void ResetOvveride() {
        inputAction = selectedInputAction;
    }

    public void UpdateText() {
    }
}
