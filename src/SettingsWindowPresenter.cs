/*
 * Connects SettingsWindow to SettingsManager and remembers which window opened it. Each window
 * subject writes its value into the matching reactive setting, and back or close input reopens the
 * previous window. Close saves the settings first. It then either collapses an open sub-window, or
 * unpauses the SFX bus and closes. Open must receive the calling window, because the close-input
 * handler does nothing while previousWindow is null.
 */
using Architecture;
using FMOD.Studio;
using FMODUnity;
using Managers;
using Modifiers;
using UI.Windows;
using UniRx;
using UnityEngine;


public class SettingsWindowPresenter : DataWindowPresenter<SettingsWindow, Window>
{
    private Window previousWindow;
    private VCA vca;

    private SaveManager saveManager;

    public SettingsWindowPresenter(WindowInputManager windowInput, SettingsWindow window,
        WindowsManager windowsManager, SaveManager saveManager) : base(windowInput, window, windowsManager)
    {
        this.saveManager = saveManager;
        
        
        // Clear disposes and drops every subscription already held in disposable, so only the
        // handlers added below remain.
        disposable.Clear();
        
        // Volume, screen and resolution values are written only while the window is active. The
        // gamepad scheme and auto-aim writes below have no such filter.
        window.OnSoundsSliderChanged
            .Where(_ => window.gameObject.activeInHierarchy)
            .Subscribe(value => { SettingsManager.Instance.SoundVolume.Value = value; })
            .AddTo(disposable);

        window.OnMusicSliderChanged
            .Where(_ => window.gameObject.activeInHierarchy)
            .Subscribe(value => { SettingsManager.Instance.MusicVolume.Value = value; })
            .AddTo(disposable);

        window.OnFullScreenChanged
            .Where(_ => window.gameObject.activeInHierarchy)
            .Subscribe(value => { SettingsManager.Instance.IsFullScreen.Value = value; })
            .AddTo(disposable);

        window.OnVSyncChanged
            .Where(_ => window.gameObject.activeInHierarchy)
            .Subscribe(value => { SettingsManager.Instance.VSync.Value = value; })
            .AddTo(disposable);
        
        window.OnResolutionChanged
            .Where(_ => window.gameObject.activeInHierarchy)
            .Subscribe(value =>
            {
                // Resolution is stored packed as width, height and refresh rate, for example 1920,
                // 1080, 60.
                SettingsManager.Instance.Resolution.Value 
                    = new Vector3Int(value.width, value.height, value.refreshRate);
            })
            .AddTo(disposable);

        window.OnGamepadChanged
            .Subscribe(value =>
            {
                SettingsManager.Instance.SelectedGamepadScheme.Value = value;
            })
            .AddTo(disposable);

        window.OnAutoAimToggle
            .Subscribe(x => { SettingsManager.Instance.IsAutoAim.Value = x; })
            .AddTo(disposable);
        
        window.OnBack
            .Where(_ => window.gameObject.activeInHierarchy)
            .Subscribe(_ =>
            {
                windowsManager.Open(previousWindow);
                
                Close();
            })
            .AddTo(disposable);

        // Only this input path checks for an open sub-window before reopening previousWindow. The
        // back event always reopens it.
        windowInput.Close
            .Where(_ => window.gameObject.activeInHierarchy)
            .Where(_ => previousWindow != null)
            .Subscribe(_ =>
            {
                // Т.к. в SettingsWindow можно открыть внутренние окна, нужно проверить состояние window и выйти из 
                // этого окна если нет ни одного открытого 
                if (!window.IsAnyWindowOpened)
                {
                    windowsManager.Open(previousWindow);
                }

                Close();
            })
            .AddTo(disposable);

        windowInput.Apply
            .Where(x => window.gameObject.activeInHierarchy && x)
            .Subscribe(_ => 
                {
                    Apply();
                }
            )
            .AddTo(disposable);

    }

    public override void Close()
    {
        // Settings are saved on every close request, including one that only collapses a
        // sub-window.
        saveManager.SaveSettingsData(SettingsManager.Instance.GetSettingsData());

        // Хак для того чтобы закрывать только Action меню
        if (window.IsAnyWindowOpened)
        {
            window.SetWindow(false);
            return;
        }
        
        // RuntimeManager.GetBus looks up the FMOD SFX bus by its path, and unpausing it lets sound
        // effects play again.
        RuntimeManager.GetBus("bus:/SFX").setPaused(false);
        base.Close();

    }

    public override void Open(Window data)
    {
        base.Open(data);
        // previousWindow is stored after base.Open, so during that call it still holds the window
        // from the last opening.
        previousWindow = data;
    }
}
