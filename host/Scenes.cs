using System;
using System.Linq;
using StandIn;
using UnityEngine;
using Zenject;

namespace Host
{
    /// <summary>
    /// The build's scene list: each scene's name and the root objects it holds. Unity keeps these in scene files that
    /// this project doesn't have, so the roots are made here from the game's classes, found by name; a scene whose
    /// classes are not in the build yet is reported and loads empty.
    /// </summary>
    public static class Scenes
    {
        public const string First = "Startup";

        public static void Register()
        {
            Engine.RegisterScene(First, () => Root(First, "Startup", "Startup"));
            Engine.RegisterScene("StartGame", () => Root("StartGame", "StartGame", "StartGame", "StartGameInstaller"));
        }

        /// <summary>
        /// Makes the program's one ProjectContext, as the player does from Resources/ProjectContext before the first scene
        /// context: a prefab holding the project's installers that are in the build (found by name).
        /// </summary>
        public static void MakeProjectContext()
        {
            var installers = new[] { "Custom.ProjectInstaller" }.Select(GameType).Where(t => t != null);
            Engine.CreatingAssets = true;
            try { ProjectContext.Prefab = Engine.Load(Engine.Prefab("ProjectContext", installers.Prepend(typeof(ProjectContext)).ToArray())); }
            finally { Engine.CreatingAssets = false; }
            try { _ = ProjectContext.Instance; }
            catch (Exception e) { Debug.LogException(e); }
        }

        private static GameObject Root(string scene, string name, params string[] componentTypes)
        {
            var types = componentTypes.Select(n => (name: n, type: GameType(n))).ToList();
            var missing = types.Where(t => t.type == null).Select(t => t.name).ToList();
            if (missing.Count > 0)
            {
                Console.WriteLine($"scene {scene}: {name} not in the build yet ({string.Join(", ", missing)})");
                return null;
            }
            return Engine.Load(new GameObject(name, types.Select(t => t.type).ToArray()));
        }

        public static Type GameType(string fullName) => typeof(Startup).Assembly.GetType(fullName);
    }
}
