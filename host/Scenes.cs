using System;
using System.Linq;
using System.Reflection;
using StandIn;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem.UI;
using Zenject;

namespace Host
{
    /// <summary>
    /// The build's scene list: each scene's name and the root objects it holds. Unity keeps these in scene files and
    /// prefabs that this project doesn't have, so the roots are made here from the game's classes, found by name, and
    /// the serialized references between them are set as the scene would set them; every other serialized reference
    /// gets a blank placeholder (StandIn.Engine.Load). A root whose classes are not in the build yet is reported.
    /// </summary>
    public static class Scenes
    {
        public const string First = "Startup";

        public static void Register()
        {
            Engine.RegisterScene(First, () => Root(First, "Startup", "Startup"));
            Engine.RegisterScene("StartGame", () =>
            {
                var startGame = Root("StartGame", "StartGame", "StartGame");
                var context = Root("StartGame", "SceneContext", typeof(SceneContext).FullName, "StartGameInstaller");
                var ui = Root("StartGame", "UI", typeof(Canvas).FullName);
                var brokenSaves = Root("StartGame", "BrokenSavesWindow", "BrokenSavesWindow");
                if (startGame == null || context == null || brokenSaves == null) return;
                brokenSaves.transform.SetParent(ui.transform, false);
                brokenSaves.SetActive(false);
                var installer = context.GetComponent(GameType("StartGameInstaller"));
                Set(installer, "startGame", startGame.GetComponent(GameType("StartGame")));
                Set(installer, "uiParent", ui.transform);
                var savesWindow = (Component)Get(installer, "savesWindow");
                Set(savesWindow, "slotUI", SaveSlot());
                Set(savesWindow, "slotsParent", savesWindow.transform);
                // These windows' prefabs are saved inactive: their presenters close and apply a window that is active when they
                // subscribe, which these can't do before they are opened. The menu and the saves window are active (slots made at once).
                var closed = new[] { ("settingsWindow", "SettingsWindow"), ("deleteSaveWindow", "DeleteSaveWindow"), ("exitWindow", "ExitWindow") };
                foreach (var (field, type) in closed)
                {
                    var window = Engine.Prefab(type, GameType(type));
                    window.SetActive(false);
                    Set(installer, field, Engine.Load(window).GetComponent(GameType(type)));
                }
            });
        }

        /// <summary>
        /// Makes the program's one ProjectContext, as the player does from Resources/ProjectContext before the first scene
        /// context: a prefab holding the project's installer and the components that it finds in its own hierarchy.
        /// </summary>
        public static void MakeProjectContext()
        {
            var prefab = Prefab("ProjectContext", typeof(ProjectContext).FullName, "Custom.ProjectInstaller", "Architecture.Common.PoolInstaller",
                "Architecture.GameManager", "FPSDisplay", "SettingsManager");
            bool was = Engine.CreatingAssets;
            Engine.CreatingAssets = true;
            try { new GameObject("EventSystem", typeof(EventSystem), typeof(InputSystemUIInputModule)).transform.SetParent(prefab.transform, false); }
            finally { Engine.CreatingAssets = was; }
            ProjectContext.Prefab = Engine.Load(prefab);
            GameData(prefab);
            try { _ = ProjectContext.Instance; }
            catch (Exception e) { Debug.LogException(e); }
        }

        private static GameObject Root(string scene, string name, params string[] componentTypes)
        {
            var types = Types(scene, name, componentTypes);
            return types == null ? null : Engine.Load(new GameObject(name, types));
        }

        private static GameObject Prefab(string name, params string[] componentTypes) =>
            Engine.Prefab(name, Types("ProjectContext", name, componentTypes) ?? new[] { typeof(ProjectContext) });

        private static Type[] Types(string scene, string name, string[] componentTypes)
        {
            var types = componentTypes.Select(n => (name: n, type: GameType(n) ?? typeof(ProjectContext).Assembly.GetType(n))).ToList();
            var missing = types.Where(t => t.type == null).Select(t => t.name).ToList();
            if (missing.Count == 0) return types.Select(t => t.type).ToArray();
            Console.WriteLine($"scene {scene}: {name} not in the build yet ({string.Join(", ", missing)})");
            return null;
        }

        /// <summary>
        /// The settings assets' references that a blank placeholder can't stand for (an abstract type): the player
        /// prefab that the game starts with.
        /// </summary>
        private static void GameData(GameObject projectContext)
        {
            var installer = projectContext.GetComponent(GameType("Custom.ProjectInstaller"));
            var players = installer == null ? null : Get(installer, "playersSettings");
            var warrior = GameType("Warrior");
            if (players == null || warrior == null) return;
            var player = Engine.Load(Engine.Prefab("Warrior", warrior));
            Set(players, "<DefaultPlayer>k__BackingField", player.GetComponent(warrior));

            // The storages' contents, as their editor scan (a button in Unity's inspector) fills the assets from the game's classes.
            foreach (var f in installer.GetType().GetFields(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public))
                if (f.GetValue(installer) is ScriptableObject asset)
                    asset.GetType().GetMethod("Scan", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public, null, Type.EmptyTypes, null)?.Invoke(asset, null);

            // Components that the installer's prefabs hold beside the one it names (the auto-save intervals are a guess: 1, 5, 15 minutes).
            var saveManager = (Component)Get(installer, "saveManager");
            var autoSaver = GameType("Architecture.AutoSaver");
            if (saveManager != null && autoSaver != null)
            {
                var saver = saveManager.gameObject.AddComponent(autoSaver);
                Set(saver, "saveManager", saveManager);
                Set(saver, "autoSaveIntervalShortest", 60);
                Set(saver, "autoSaveIntervalMid", 300);
                Set(saver, "autoSaveIntervalLongest", 900);
            }

            // The project's pooled prefabs (PoolInstaller binds a pool for each).
            var pools = projectContext.GetComponent(GameType("Architecture.Common.PoolInstaller"));
            var pooled = (System.Collections.IList)Get(pools, "poolableObjects");
            foreach (var name in PooledInProject)
            {
                var type = GameType(name);
                if (type != null) pooled.Add(Engine.Load(Engine.Prefab(name, type)).GetComponent(type));
            }
        }

        private static readonly string[] PooledInProject = { "Cutscene", "StoryDialoguesUIView", "DialogueUI", "AOEBuffsRadiusView" };

        /// <summary>The save slot prefab: the slot and the button a player clicks to choose it.</summary>
        private static Component SaveSlot()
        {
            var type = GameType("SaveSlotUI");
            var slot = Engine.Prefab("SaveSlot", type);
            bool was = Engine.CreatingAssets;
            Engine.CreatingAssets = true;
            try { new GameObject("Button", typeof(UnityEngine.UI.Button)).transform.SetParent(slot.transform, false); }
            finally { Engine.CreatingAssets = was; }
            return Engine.Load(slot).GetComponent(type);
        }

        private static object Get(object target, string field) =>
            target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(target);

        /// <summary>Sets a serialized field, as the scene file would.</summary>
        private static void Set(object target, string field, object value) =>
            target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).SetValue(target, value);

        public static Type GameType(string fullName) => typeof(Startup).Assembly.GetType(fullName);
    }
}
