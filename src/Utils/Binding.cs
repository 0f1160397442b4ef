using UI.Windows;
using UnityEngine;
using Zenject;

namespace Utils
{
    /// <summary>The installers' shorthand for the two bindings they repeat: a window made from its prefab under the
    /// windows' parent, one per container, and a factory that makes its product from a prefab.</summary>
    public static class Binding
    {
        public static void BindWindow<TWindow>(this DiContainer container, TWindow window, Transform parent)
            where TWindow : Window
        {
            // One window per container, made from the prefab under the given parent.
            container.Bind<TWindow>().FromComponentInNewPrefab(window).UnderTransform(parent).AsSingle();
        }

        /// <summary>
        /// Unlike BindWindow, this is not an extension method, so the container is passed in
        /// explicitly.
        /// </summary>
        public static void BindFactory<TValue, TFactory>(DiContainer container, TValue prefab)
            where TValue : Object
            where TFactory : PlaceholderFactory<TValue>
        {
            // Each Create makes a new instance of the prefab.
            container.BindFactory<TValue, TFactory>().FromComponentInNewPrefab(prefab);
        }
    }
}
