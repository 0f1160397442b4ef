/*
 * Lets the player step through the injected PlayerInput's gamepad control schemes with a slider
 * and next/previous buttons, and publishes each pick through settingsWindow.OnGamepadChanged.
 * Start lists the distinct scheme names except keyboard and mouse, picks a starting entry from the
 * current device, then lets the scheme saved in SettingsManager override it. The slider and both
 * buttons share one captured index, and ChangeGamepad clamps it, updates the label and button
 * states, and publishes.
 */
using System.Collections.Generic;
using System.Linq;
using UniRx;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UI;
using Zenject;

public class GamepadPanel : MonoBehaviour
{
    [SerializeField] private SettingsWindow settingsWindow;
    [SerializeField] private TMPro.TMP_Text gamepadView;
    [SerializeField] private Slider slider;
    [SerializeField] private Button nextGamepad;
    [SerializeField] private Button prevGamepad;
    
    private string currentGamepadScheme;
    private PlayerInput playerInput;
    private List<string> controlSchemes = new List<string>();
    private const string KeyboardAndMouse = "Keyboard and mouse";
    private const string DefaultScheme = "Xbox";
    private Managers.DeviceManager deviceManager;

    [Inject]
    private void Init(PlayerInput playerInput, Managers.DeviceManager deviceManager)
    {
        this.playerInput = playerInput;
        this.deviceManager = deviceManager;
    }
    
    private void Start()
    {
        controlSchemes = playerInput
            .controlSchemes.Where(x => x.name != KeyboardAndMouse)
            .Select(x => x.name)
            .Distinct().ToList();

        // Control paths in device requirements wrap the layout name in angle brackets, so a device
        // named Foo is matched as "<Foo>".
        var currentDevice = $"<{deviceManager.InputDevice.Value.name}>";
        
        // InputControlScheme is a struct, so when no scheme matches, FirstOrDefault gives a
        // default whose name is null, which the check below catches.
        var scheme = playerInput.controlSchemes.FirstOrDefault(s => 
            s.deviceRequirements.Any(d => d.controlPath == currentDevice));

        
        int index;
        // An unmatched device or the keyboard falls back to the scheme containing DefaultScheme.
        if (string.IsNullOrEmpty(scheme.name) || scheme.name == KeyboardAndMouse)
        {
            currentGamepadScheme = controlSchemes.FirstOrDefault(x => x.Contains(DefaultScheme));
            index = controlSchemes.IndexOf(DefaultScheme);
        }
        else
        {
            currentGamepadScheme = controlSchemes.FirstOrDefault(x => x.Contains(scheme.name));
            index = controlSchemes.IndexOf(scheme.name);
        }
        
        
        // A previously saved choice wins over the detected device.
        var lastScheme = SettingsManager.Instance.SelectedGamepadScheme.Value;
        if (!string.IsNullOrEmpty(lastScheme))
        {
            currentGamepadScheme = lastScheme;
            index = controlSchemes.IndexOf(lastScheme);
        }
        
        gamepadView.text = currentGamepadScheme;
        // The slider covers indices 0 to Count-1, so three schemes give 0, 1 and 2.
        slider.maxValue = controlSchemes.Count - 1;
        slider.value = index;
        nextGamepad.interactable = index < controlSchemes.Count - 1;
        prevGamepad.interactable = index > 0;
        
        // Skip(1) drops the value the slider stream emits on subscribe, so opening the panel
        // doesn't publish a change.
        slider.OnValueChangedAsObservable().Skip(1).Subscribe(x =>
        {
            index = (int)x;
            ChangeGamepad(index);
        }).AddTo(this);
        
        nextGamepad.OnClickAsObservable().Subscribe(_ =>
        {
            // At the last index the clamp keeps the index in place. SetValueWithoutNotify moves
            // the slider without firing its subscription, so ChangeGamepad runs once per press.
            index = Mathf.Clamp(++index, 0, controlSchemes.Count - 1);
            slider.SetValueWithoutNotify(index);
            ChangeGamepad(index);
        }).AddTo(this);
        
        prevGamepad.OnClickAsObservable().Subscribe(_ =>
        {
            index--;
            index = Mathf.Clamp(index, 0, controlSchemes.Count - 1);
            slider.SetValueWithoutNotify(index);
            ChangeGamepad(index);
        }).AddTo(this);
    }

    private void ChangeGamepad(int index)
    {
        // The index is clamped again, so an out-of-range value such as -1 shows entry 0.
        index = Mathf.Clamp(index, 0, controlSchemes.Count - 1);
        gamepadView.text = controlSchemes[index];

        settingsWindow.OnGamepadChanged.OnNext(controlSchemes[index]);
        
        nextGamepad.interactable = index < controlSchemes.Count - 1;
        prevGamepad.interactable = index > 0;
    }
}
