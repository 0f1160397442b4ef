/*
 * Serializable wrapper for an array of game data; the parameterless constructor leaves it null.
 */
using System;
using Models.Memento;

[Serializable]
public class SaveData
{
    public readonly GameData[] GameData;

    public SaveData() { }

    public SaveData(GameData[] gameData)
    {
        GameData = gameData;
    }
}
