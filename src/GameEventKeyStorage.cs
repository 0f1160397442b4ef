/*
 * String keys for two game events: a finished wave day and death.
 */
using UnityEngine;

public sealed class GameEventKeyStorage
{
    public sealed class Game
    {
        public const string WaveDayHasDone = "WaveDayHasDone";
        public const string Death = "Death";
    }
}
