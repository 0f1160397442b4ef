/*
 * Writes a "button - action" hint into this object's TMP_Text, using the keyboard or the joystick
 * label depending on the injected input manager's current device. The text is built once in Awake,
 * so it needs inputManager injected by then and doesn't follow later device changes.
 */
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using Zenject;

public class InputControllText : MonoBehaviour
{
    [SerializeField] private string action;
    [SerializeField] private string keyboardButton;
    [SerializeField] private string joystickButton;

    [Inject]
    private Modifiers.WindowInputManager inputManager;
    
    private void Awake()
    {
        var text = GetComponent<TMP_Text>();
        var positiveText = inputManager.CurrentInputDevice.Value == Modifiers.WindowInputManager.InputDevice.KeyboardAndMouse
            ? keyboardButton :joystickButton;
        
        text.text = $"{positiveText} - {action}";
    }
}
