/*
 * Serializable pair of cutscene audio strings, one Russian and one Other.
 */
using System;

[Serializable]
public class CutsceneAudioData
{
    private static string[] audio => SoundsKeyStorage.VideoSounds;
    
    public string Russian;
    public string Other;
}
