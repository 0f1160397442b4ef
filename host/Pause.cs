using UnityEngine;

namespace Host
{
    public static partial class Scenes
    {
        /// <summary>
        /// The pause window of the hub and of a run's location, as its prefab holds it: a button for each of its actions (continue,
        /// return to the hub, settings, exit to the menu, delete the save), each calling the window's method; the exit window's
        /// exit and back buttons. The pause window opens the settings and exit windows as it closes itself, and they open it again
        /// as they close themselves, so none of the three is single (the closing one still counts as open then).
        /// </summary>
        private static void PauseWindow(Component installer)
        {
            var pause = Get(installer, "pauseWindow");
            WindowButton(pause, "continueButton", "Continue");
            WindowButton(pause, "hubButton", "ReturnToHub");
            WindowButton(pause, "settingsButton", "Settings");
            WindowButton(pause, "exitButton", "Exit");
            WindowButton(pause, "deleteSaveButton", "DeleteSave");
            WindowButton(Get(installer, "exitWindow"), "exitButton", "Exit");
            WindowButton(Get(installer, "exitWindow"), "backButton", "Back");
            foreach (var field in new[] { "pauseWindow", "settingsWindow", "exitWindow" })
                Set(Get(installer, field), "<IsSingle>k__BackingField", false);
        }
    }
}
