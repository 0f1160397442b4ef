/*
 * Registers a static method that Unity calls before the first scene loads.
 */
using UnityEngine;

namespace Custom
{
    public static class GameStarter
    {
        private static string startScene = "SwampGeneration";

        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.BeforeSceneLoad)]
        private static void StartGame()
        {
        }
    }
}
