/*
 * Keeps user settings as reactive properties whose subscriptions push each value straight to the
 * FMOD buses, the screen, the quality settings and the device manager. The first instance becomes
 * the static Instance; later instances destroy their own GameObject. Awake wires the
 * subscriptions, takes the monitor's current resolution, then applies saved settings if any were
 * loaded. GetSettingsData snapshots the current values plus the input binding overrides as JSON
 * for saving, and SetSettingsData applies such a snapshot.
 */
using Architecture;
using Custom;
using FMODUnity;
using Managers;
using UniRx;
using UnityEngine;
using UnityEngine.InputSystem;
using Zenject;

public class SettingsManager : MonoBehaviour
{
    public static SettingsManager Instance { get; private set; }

    public readonly ReactiveProperty<float> MusicVolume = new ReactiveProperty<float>(1);
    public readonly ReactiveProperty<float> SoundVolume = new ReactiveProperty<float>(1);
    public readonly ReactiveProperty<bool> IsFullScreen = new ReactiveProperty<bool>(true);
    public readonly ReactiveProperty<bool> IsAutoAim = new ReactiveProperty<bool>(true);
    public readonly ReactiveProperty<int> VSync = new ReactiveProperty<int>(1);
    /// <summary>
    /// The vector packs width in x, height in y and refresh rate in z.
    /// </summary>
    public readonly ReactiveProperty<Vector3Int> Resolution = new ReactiveProperty<Vector3Int>(new Vector3Int(1920, 1080, 60));
    public readonly ReactiveProperty<string> SelectedGamepadScheme = new ReactiveProperty<string>();

    private float soundsVolumeMultiplier = 0.01f;

    private SaveManager saveManager;
    private DeviceManager deviceManager;
    private PlayerInput playerInput;
    private EventSystemHandler eventSystemHandler;

    [Inject]
    private void Init(SaveManager saveManager, DeviceManager deviceManager, PlayerInput playerInput, EventSystemHandler eventSystemHandler)
    {
        this.saveManager = saveManager;
        this.deviceManager = deviceManager;
        this.playerInput = playerInput;
        this.eventSystemHandler = eventSystemHandler;
    }

    private void Awake()
    {
        // Only the first instance wires subscriptions, so settings are applied once.
        if (!Instance)
        {
            Instance = this;
            
            // ReactiveProperty subscriptions fire immediately with the current value, so the
            // default volumes reach the buses as soon as this runs.
            MusicVolume.Subscribe(x =>
            {
                var newVolume = x;
                var bus = RuntimeManager.GetBus("bus:/" + "MUSIC");
                bus.setVolume(newVolume);
            }).AddTo(this);
            
            // One slider drives both the SFX and UI buses.
            SoundVolume.Subscribe(x =>
            {
                var newVolume = x;
                var bus = RuntimeManager.GetBus("bus:/" + "SFX");
                var bus2 = RuntimeManager.GetBus("bus:/" + "UI");
                bus.setVolume(newVolume);
                bus2.setVolume(newVolume);
            }).AddTo(this);
            
            IsFullScreen.Subscribe(x => Screen.fullScreen = x).AddTo(this);
            VSync.Subscribe(x => QualitySettings.vSyncCount = x).AddTo(this);

            // Reads IsFullScreen at the moment the resolution changes, so a later full-screen
            // toggle alone does not call SetResolution.
            Resolution.Subscribe(x => Screen.SetResolution(x.x, x.y, IsFullScreen.Value, x.z)).AddTo(this);
            SelectedGamepadScheme.Subscribe(x => deviceManager.SetScheme(x)).AddTo(this);
            // Replaces the 1920x1080 at 60 default with the monitor's actual mode before any saved
            // value is applied.
            Resolution.Value = new Vector3Int(Screen.currentResolution.width, Screen.currentResolution.height, Screen.currentResolution.refreshRate);
            try
            {
                var settingsData = saveManager.LoadSettings();
                // When nothing was loaded, the current values are written back through the same
                // path, which also re-applies the current binding overrides and rebinding.
                SetSettingsData(settingsData ?? GetSettingsData());
            }
            catch (System.Exception e)
            {
                // Any failure while loading or applying is reported with its message and stack
                // trace instead of stopping Awake; properties already set keep their values.
                TelraRix.EventManager.SendSaveCatchError(e.Message, e.StackTrace);
            }

        }
        else
        {
            // Removes the duplicate object, not just this component.
            Destroy(gameObject);
        }
    }

    private void SetSettingsData(SettingsData settingsData)
    {
        MusicVolume.Value = settingsData.MusicVolume;
        SoundVolume.Value = settingsData.SoundVolume;
        // Full screen is set before Resolution so the SetResolution call uses the loaded flag.
        IsFullScreen.Value = settingsData.IsFullScreen;
        IsAutoAim.Value = settingsData.IsAutoAim;
        VSync.Value = settingsData.VSync;
        Resolution.Value = new Vector3Int(settingsData.ResolutionWidth, settingsData.ResolutionHeight, settingsData.RefreshRate);
        SelectedGamepadScheme.Value = settingsData.SelectedGamepad;
        // Overrides are loaded before RebindSimilar so the event system sees the restored
        // bindings.
        playerInput.LoadBindingOverridesFromJson(settingsData.InputJsonSave);
        eventSystemHandler.RebindSimilar(playerInput);
    }

    public SettingsData GetSettingsData()
    {
        return new SettingsData(MusicVolume.Value, SoundVolume.Value, IsFullScreen.Value, IsAutoAim.Value, VSync.Value, Resolution.Value.x, Resolution.Value.y, Resolution.Value.z, SelectedGamepadScheme.Value, playerInput.SaveBindingOverridesAsJson());
    }
}
