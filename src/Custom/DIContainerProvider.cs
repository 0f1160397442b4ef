/*
 * Static holder for a scene-level and a project-level Zenject DiContainer. Any caller may assign
 * them, but reading goes through two getter methods that log a warning unless the caller is a
 * CheatWindow.
 */
using Tools;
using UnityEngine;
using Zenject;

namespace Custom
{
    public static class DIContainerProvider
    {
        /// <summary>
        /// The property getters are private, so these methods are the only way to read the
        /// containers; they return null until something assigns them.
        /// </summary>
        public static DiContainer SceneContainer { private get; set; }
        public static DiContainer ProjectContainer { private get; set; }

        public static DiContainer GetSceneContainer(object user)
        {
            if (user is not CheatWindow)
            {
                Debug.LogWarning("Please, do not use DIContainerProvider, use [Inject] instead");
            }

            return SceneContainer;
        }

        public static DiContainer GetProjectContainer(object user)
        {
            if (user is not CheatWindow)
            {
                Debug.LogWarning("Please, do not use DIContainerProvider, use [Inject] instead");
            }

            return ProjectContainer;
        }
    }
}
