/*
 * Immutable, serializable player settings: music and sound volume, fullscreen and auto-aim
 * toggles, vsync as an integer, resolution, refresh rate, the chosen gamepad, and input data saved
 * as a JSON string. The constructor copies each argument into the field of the same name, and
 * there is no parameterless form.
 */
using System;

[Serializable]
public class SettingsData
{
    public readonly float MusicVolume;
    public readonly float SoundVolume;
    public readonly bool IsFullScreen;
    public readonly bool IsAutoAim;
    public readonly int VSync;
    public readonly int ResolutionWidth;
    public readonly int ResolutionHeight;
    public readonly int RefreshRate;
    public readonly string SelectedGamepad;
    public readonly string InputJsonSave;

    public SettingsData(
        float musicVolume,
        float soundVolume,
        bool isFullScreen,
        bool isAutoAim,
        int vSync,
        int resolutionWidth,
        int resolutionHeight,
        int refreshRate,
        string selectedGamepad,
        string inputJsonSave)
    {
        MusicVolume = musicVolume;
        SoundVolume = soundVolume;
        IsFullScreen = isFullScreen;
        IsAutoAim = isAutoAim;
        VSync = vSync;
        ResolutionWidth = resolutionWidth;
        ResolutionHeight = resolutionHeight;
        RefreshRate = refreshRate;
        SelectedGamepad = selectedGamepad;
        InputJsonSave = inputJsonSave;
    }
}
