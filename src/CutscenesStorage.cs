/*
 * Asset holding every cutscene definition: regular cutscenes looked up by id, and slot cutscenes
 * paired with a slot count.
 */
using System;
using System.Linq;
using Lean.Localization;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Video;

[CreateAssetMenu(fileName = "NewCutscenesStorage", menuName = "Cutscenes/CutscenesStorage")]
public class CutscenesStorage : ScriptableObject
{
    public CutsceneData[] Datas;
    public SlotCutsceneData[] SlotCutsceneDatas;

    /// <summary>
    /// First throws when no entry has the id, so every id passed to ShowCutscene must exist in
    /// Datas.
    /// </summary>
    public CutsceneData GetData(string id) => Datas.First(x => x.ID.Equals(id));
}

[Serializable]
public class CutsceneData
{
    private static string[] video => StoryKeyStorage.VideoIDs;

    public string ID;
    public VideoClip VideoClip;
    public PlayableAsset PlayableAsset;
    [LeanTranslationName]
    public string[] Subtitles;
    /// <summary>
    /// Holds separate Russian and Other audio keys; Cutscene.OnSpawned picks one by the current
    /// language.
    /// </summary>
    public CutsceneAudioData AudioKeys;
}

[Serializable]
public class SlotCutsceneData
{
    public int SlotCount;
    public CutsceneData Data;

}
