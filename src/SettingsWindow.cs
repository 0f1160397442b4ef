/*
 * Settings screen that turns slider, toggle and button actions into subjects that a presenter
 * writes into SettingsManager. Awake loads the stored volumes and the auto-aim flag into the
 * controls, then subscribes to them. Two sub-windows, display settings and input settings, open
 * over the main panel through SetWindow, which hides the background and tracks IsAnyWindowOpened.
 * Close first collapses an open sub-window. Apply presses whichever button or toggle is selected
 * and raises OnApplied only in the main panel.
 */
using System;
using FMODUnity;
using Helpers;
using Lean.Localization;
using Managers;
using Models;
using Modifiers;
using TelraRix;
using TMPro;
using UI.Windows;
using UniRx;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Zenject;


public class SettingsWindow : Window
{
    public Subject<float> OnSoundsSliderChanged = new Subject<float>();
    public Subject<float> OnMusicSliderChanged = new Subject<float>();
    public Subject<Resolution> OnResolutionChanged = new Subject<Resolution>();
    public Subject<bool> OnFullScreenChanged = new Subject<bool>();
    public Subject<int> OnVSyncChanged = new Subject<int>();
    public Subject<string> OnGamepadChanged = new Subject<string>();
    public Subject<bool> OnAutoAimToggle = new Subject<bool>();
    public Subject<Unit> OnBack = new Subject<Unit>();
    public bool IsAnyWindowOpened { get; private set; }

    [SerializeField]
    private GameObject backGround;

    [SerializeField]
    private TMP_Text soundsSliderValueText;

    [SerializeField]
    private Slider soundsSlider;

    [SerializeField]
    private TMP_Text musicSliderValueText;
    
    [SerializeField]
    private Slider musicSlider;

    [SerializeField]
    private Button backButton;

    [SerializeField]
    private Button displaySettingsButton;

    [SerializeField]
    private GameObject displaySettingsWindow;

    [SerializeField]
    private Toggle autoAimToggle;

    [SerializeField]
    private GameObject inputSettingsWindow;
    
    [SerializeField] 
    private Button inputSettingsButton;

    [Inject]
    private DeviceManager deviceManager;

    private float soundsVolumeModifier = 10f;

    protected override FmodAudioData WindowOpenSound => null;

    protected override FmodAudioData WindowCloseSound =>
        new("UI/Main_menu/Button_esc", transform);

    public override void Awake()
    {
        base.Awake();

        // Stored volumes are fractions from 0 to 1. Lerp scales them to the slider range, and the
        // division below converts back.
        soundsSlider.value = Mathf.Lerp(0f, soundsSlider.maxValue,
            SettingsManager.Instance.SoundVolume.Value);
        musicSlider.value = Mathf.Lerp(0f, musicSlider.maxValue,
            SettingsManager.Instance.MusicVolume.Value);
        autoAimToggle.isOn = SettingsManager.Instance.IsAutoAim.Value;

        // UniRx's slider observable emits the current value on subscribe, so the labels show the
        // loaded volume at once. Each slider step counts as five percent: a value of 12.4 rounds
        // to 12 and shows 60%.
        soundsSlider.OnValueChangedAsObservable()
            .Subscribe(x =>
            {
                soundsSliderValueText.text = $"{Math.Round(x, 0) * 5}%";
                OnSoundsSliderChanged.OnNext(x / soundsSlider.maxValue);
            }).AddTo(this);

        musicSlider.OnValueChangedAsObservable()
            .Subscribe(x =>
            {
                musicSliderValueText.text = $"{Math.Round(x, 0) * 5}%";
                OnMusicSliderChanged.OnNext(x / musicSlider.maxValue);
            }).AddTo(this);

        // These button reactions run three frames after the click.
        backButton.OnClickAsObservable()
            .DelayFrame(3)
            .Subscribe(OnBack)
            .AddTo(this);

        displaySettingsButton.OnClickAsObservable()
            .DelayFrame(3)
            .Subscribe(_ => SetWindow(displaySettingsWindow, true))
            .AddTo(this);

        autoAimToggle.onValueChanged.AsObservable()
            .Subscribe(x => OnAutoAimToggle.OnNext(x))
            .AddTo(this);

        inputSettingsButton.OnClickAsObservable()
            .DelayFrame(3)
            .Subscribe(_ => SetWindow(inputSettingsWindow, true))
            .AddTo(this);
    }

    public override void Open()
    {
        base.Open();

        SelectionFirstElement();
        
        TelraRix.EventManager.SendSettingsSnapshot(SettingsManager.Instance.GetSettingsData(), 
            LeanLocalization.CurrentLanguage);
    }

    public void SelectionFirstElement()
    {
        EventSystem.current.SetSelectedGameObject(backButton.gameObject);
    }

    public override void Close()
    {


        // Display settings are checked first, so at most one sub-window is collapsed before the
        // whole window closes.
        if (displaySettingsWindow.activeInHierarchy)
        {
            SetWindow(displaySettingsWindow, false);
        }
        else if (inputSettingsWindow.activeInHierarchy)
        {
            SetWindow(inputSettingsWindow, false);
        }
        
        base.Close();
        
        // A snapshot is sent on both open and close, which records the values before and after the
        // visit.
        TelraRix.EventManager.SendSettingsSnapshot(SettingsManager.Instance.GetSettingsData(), LeanLocalization.CurrentLanguage);
    }

    public void SetWindow(GameObject window, bool isOpened)
    {
        // IsAnyWindowOpened holds the value from the last call, not a count. The presenter's Close
        // reads it to choose between collapsing a sub-window and closing the whole window.
        IsAnyWindowOpened = isOpened;
        backGround.SetActive(!isOpened);
        window.SetActive(isOpened);
        
        if (!isOpened)
        {
            SelectionFirstElement();
            audioManager.Play(WindowCloseSound);
        }
    }

    /// <summary>
    /// Opens or collapses both sub-windows. The flag and the background end up as the second call
    /// leaves them.
    /// </summary>
    public void SetWindow(bool isOpened)
    {
        SetWindow(displaySettingsWindow, isOpened);
        SetWindow(inputSettingsWindow, isOpened);
    }

    public override void Apply()
    {
        if (EventSystem.current.currentSelectedGameObject == null)
        {
            return;
        }

        // Inside input settings the selected button is clicked without raising OnApplied.
        if (inputSettingsWindow.activeInHierarchy)
        {
            EventSystem.current.currentSelectedGameObject.TryGetComponent<Button>(out var button);
            if (button != null)
            {
                button.onClick.Invoke();
            }

            return;
        }
        
        EventSystem.current.currentSelectedGameObject.TryGetComponent<Button>(out var button1);
        if (button1 != null)
        {
            base.Apply();
            button1.onClick.Invoke();

            return;
        }

        EventSystem.current.currentSelectedGameObject.TryGetComponent<Toggle>(out var toggle);
        // Toggles are flipped here only when the player uses keyboard and mouse.
        if (toggle != null && deviceManager.IsKeyboardAndMouse())
        {
            base.Apply();
            toggle.isOn = !toggle.isOn;
        }
    }
}
