// Stand-in for Unity's API: UnityEngine.SceneManagement over the host's scene list (StandIn.Engine.RegisterScene).
using System;
using System.Collections.Generic;
using System.Linq;
using StandIn;

namespace UnityEngine
{
    public class AsyncOperation : YieldInstruction
    {
        internal bool done;
        internal Action onActivate;
        private bool allow = true;
        public bool isDone => done;
        public bool allowSceneActivation { get => allow; set { allow = value; if (value) Engine.TryCompleteAsync(this); } }
        /// <summary>
        /// In this stub it is a plain event, so a handler added after Complete has run is never
        /// called. Unity calls a handler at once when it is added to an operation that is already
        /// done.
        /// </summary>
        public event Action<AsyncOperation> completed;
        internal void Complete() { done = true; completed?.Invoke(this); }
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single = 0, Additive = 1 }

    public struct Scene : IEquatable<Scene>
    {
        internal int handleValue;

        public string name => Engine.SceneInfo(this)?.Name;
        public bool isLoaded => Engine.SceneInfo(this)?.Loaded ?? false;
        /// <summary>The scene's roots; a blank placeholder is not among them (it stands for an object that a scene file would hold in
        /// some hierarchy, with its own active state: a game's code that turns a scene's roots on or off leaves it as it is).</summary>
        public GameObject[] GetRootGameObjects() => Engine.RootsOf(this).Where(g => !g.isPlaceholder).ToArray();

        public bool Equals(Scene other) => handleValue == other.handleValue;
        public override bool Equals(object obj) => obj is Scene s && Equals(s);
        public override int GetHashCode() => handleValue;
        public static bool operator ==(Scene a, Scene b) => a.handleValue == b.handleValue;
        public static bool operator !=(Scene a, Scene b) => a.handleValue != b.handleValue;
    }

    public static class SceneManager
    {
        public static event UnityEngine.Events.UnityAction<Scene, LoadSceneMode> sceneLoaded;
        public static event UnityEngine.Events.UnityAction<Scene> sceneUnloaded;
        public static event UnityEngine.Events.UnityAction<Scene, Scene> activeSceneChanged;

        public static int sceneCount => Engine.LoadedScenes().Count();

        public static Scene GetActiveScene() => Engine.ActiveScene;
        public static bool SetActiveScene(Scene scene) => Engine.SetActiveScene(scene);
        public static Scene GetSceneAt(int index) => Engine.LoadedScenes().ElementAt(index);

        public static void LoadScene(string sceneName) => LoadScene(sceneName, LoadSceneMode.Single);
        public static void LoadScene(string sceneName, LoadSceneMode mode) => Engine.RequestScene(sceneName, mode, null);

        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            var op = new AsyncOperation();
            Engine.RequestScene(sceneName, mode, op);
            return op;
        }

        public static void MoveGameObjectToScene(GameObject go, Scene scene) => Engine.MoveToScene(go, scene);

        internal static void RaiseLoaded(Scene s, LoadSceneMode m) => sceneLoaded?.Invoke(s, m);
        internal static void RaiseUnloaded(Scene s) => sceneUnloaded?.Invoke(s);
        internal static void RaiseActiveChanged(Scene a, Scene b) => activeSceneChanged?.Invoke(a, b);
        internal static void Reset() { sceneLoaded = null; sceneUnloaded = null; activeSceneChanged = null; }
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);
}
