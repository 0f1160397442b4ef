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
                if (startGame != null && context != null)
                    Set(context.GetComponent(GameType("StartGameInstaller")), "startGame", startGame.GetComponent(GameType("StartGame")));
            });
        }

        /// <summary>
        /// Makes the program's one ProjectContext, as the player does from Resources/ProjectContext before the first scene
        /// context: a prefab holding the project's installer and the components that it finds in its own hierarchy.
        /// </summary>
        public static void MakeProjectContext()
        {
            var prefab = Prefab("ProjectContext", typeof(ProjectContext).FullName, "Custom.ProjectInstaller", "Architecture.GameManager", "FPSDisplay");
            bool was = Engine.CreatingAssets;
            Engine.CreatingAssets = true;
            try { new GameObject("EventSystem", typeof(EventSystem), typeof(InputSystemUIInputModule)).transform.SetParent(prefab.transform, false); }
            finally { Engine.CreatingAssets = was; }
            ProjectContext.Prefab = Engine.Load(prefab);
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

        /// <summary>Sets a serialized field, as the scene file would.</summary>
        private static void Set(object target, string field, object value) =>
            target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).SetValue(target, value);

        public static Type GameType(string fullName) => typeof(Startup).Assembly.GetType(fullName);
    }
}
