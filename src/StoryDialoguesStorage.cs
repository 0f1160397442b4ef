/*
 * Asset holding story dialogues. Each has an id that StoryDialoguesController matches, ordered
 * phrases (speaker icon, localized name and text keys, voice sound key), and a sound played when
 * the dialogue closes.
 */
using System;
using System.Collections.Generic;
using Lean.Localization;
using UnityEngine;

[CreateAssetMenu(fileName = "StoryDialoguesStorage", menuName = "StoryDialogues/Storage")]
public class StoryDialoguesStorage : ScriptableObject
{
    public List<StoryDialogue> Dialogues;
}

[Serializable]
public class StoryDialogue
{
    private string[] sounds => SoundsKeyStorage.Sounds;

    private static string[] dialogues => StoryKeyStorage.DialoguesIDs;

    public string ID;
    public List<StoryPhrase> Phrases;
    /// <summary>
    /// Played at the player's transform after the last phrase is dismissed.
    /// </summary>
    public string Sound;
}

[Serializable]
public class StoryPhrase
{
    private string[] sounds => SoundsKeyStorage.Sounds;

    public Sprite Icon;
    [LeanTranslationName] public string Name;
    [LeanTranslationName] public string Phrase;
    public string Sound;
}
