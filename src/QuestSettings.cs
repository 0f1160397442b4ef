/*
 * Serializable quest settings: an ID, a place defaulting to World, and a Name read from the type
 * that encloses the settings class.
 */
using System;
using UnityEngine;

[Serializable]
public class QuestSettings
{
    public string Name => GetType().DeclaringType?.ToString();
    public string ID;

    string[] ids => QuestIDStorage.QuestIDs;

    public QuestPlace Place = QuestPlace.World;
}
