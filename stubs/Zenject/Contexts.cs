// Stand-in for Zenject (Extenject): the contexts. ProjectContext — one for the program, made from its prefab (set by the host)
// before the first scene context; SceneContext — installs its scene's installers in a child container of the project's,
// resolves the NonLazy bindings and injects the scene's components in Awake, calls IInitializable.Initialize in Start;
// GameObjectContext — the same for one object's hierarchy, run when it is injected. ITickable / IFixedTickable /
// ILateTickable are ticked on the engine's frame hooks; IDisposable ones are disposed in OnDestroy (scene unload) or on Reset.
using System;
using System.Collections.Generic;
using System.Linq;
using StandIn;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Zenject
{
    public abstract class Context : MonoBehaviour
    {
        private static readonly List<Context> alive = new List<Context>();

        [SerializeField] private List<MonoInstaller> _monoInstallers = new List<MonoInstaller>();
        [SerializeField] private List<ScriptableObjectInstaller> _scriptableObjectInstallers = new List<ScriptableObjectInstaller>();
        [NonSerialized] private bool initialized, disposed;
        [NonSerialized] private List<IInitializable> initializables = new List<IInitializable>();
        [NonSerialized] private List<ITickable> tickables = new List<ITickable>();
        [NonSerialized] private List<IFixedTickable> fixedTickables = new List<IFixedTickable>();
        [NonSerialized] private List<ILateTickable> lateTickables = new List<ILateTickable>();
        [NonSerialized] private List<IDisposable> disposables = new List<IDisposable>();

        public DiContainer Container { get; private set; }

        public abstract IEnumerable<GameObject> GetRootGameObjects();

        static Context()
        {
            Engine.Resetting += () =>
            {
                foreach (var c in Enumerable.Reverse(alive.ToList())) c.Dispose();
                alive.Clear();
                ProjectContext.Drop();
            };
            Engine.FixedUpdated += () => Tick(c => c.fixedTickables, t => t.FixedTick());
            Engine.Updated += () => Tick(c => c.tickables, t => t.Tick());
            Engine.LateUpdated += () => Tick(c => c.lateTickables, t => t.LateTick());
        }

        private static void Tick<T>(Func<Context, List<T>> list, Action<T> tick)
        {
            foreach (var c in alive.ToArray())
            {
                if (!c || !c.initialized || c.disposed || !c.isActiveAndEnabled) continue;
                foreach (var t in list(c))
                {
                    try { tick(t); }
                    catch (Exception e) { Engine.Report(e); }
                }
            }
        }

        /// <summary>The MonoBehaviours that a container injects under an object, children first; a nested GameObjectContext injects its own.</summary>
        internal static void Injectables(GameObject go, List<MonoBehaviour> into, bool ownRoot)
        {
            if (go.isPlaceholder) return;
            var nested = ownRoot ? null : go.GetComponent<GameObjectContext>();
            if (nested != null) { into.Add(nested); return; }
            foreach (Transform child in go.transform) Injectables(child.gameObject, into, false);
            into.AddRange(go.GetComponents<MonoBehaviour>());
        }

        /// <summary>The container that an object made outside the container belongs to: its GameObjectContext, its scene's, or the project's.</summary>
        internal static DiContainer For(GameObject go) =>
            go.GetComponentsInParent<GameObjectContext>(true).FirstOrDefault(c => c.Container != null)?.Container
            ?? alive.OfType<SceneContext>().FirstOrDefault(c => c && c.Container != null && c.gameObject.scene == go.scene)?.Container
            ?? ProjectContext.Instance.Container;

        /// <summary>Installs the installers in a new container under the parent, then injects the context's objects and resolves its roots.</summary>
        protected void Run(DiContainer parentContainer, Transform defaultParent)
        {
            Container = new DiContainer(parentContainer) { context = this, DefaultParent = defaultParent };
            alive.Add(this);
            Container.Bind(typeof(Context), GetType()).FromInstance(this);
            var installers = _monoInstallers.Where(i => i).ToList();
            if (installers.Count == 0)
                installers = GetComponentsInChildren<MonoInstaller>(true).Where(i => i.GetComponentsInParent<Context>(true).FirstOrDefault() == this).ToList();
            foreach (var so in _scriptableObjectInstallers.Where(i => i)) { Container.Inject(so); so.InstallBindings(); }
            foreach (var i in installers) { Container.Inject(i); i.InstallBindings(); }

            var injectables = new List<MonoBehaviour>();
            foreach (var root in GetRootGameObjects().ToList()) Injectables(root, injectables, root == gameObject);
            foreach (var mb in injectables)
                if (mb != this && !installers.Contains(mb)) Container.QueueForInject(mb);

            // As Zenject's kernel takes its lists: every object bound to these interfaces here is made at start.
            initializables = Container.ResolveLocalAll<IInitializable>();
            tickables = Container.ResolveLocalAll<ITickable>();
            fixedTickables = Container.ResolveLocalAll<IFixedTickable>();
            lateTickables = Container.ResolveLocalAll<ILateTickable>();
            disposables = Container.ResolveLocalAll<IDisposable>();
            Container.ResolveRoots();
        }

        protected virtual void Start()
        {
            if (Container == null || initialized) return;
            initialized = true;
            foreach (var i in initializables) i.Initialize();
        }

        protected virtual void OnDestroy() => Dispose();

        private void Dispose()
        {
            if (Container == null || disposed) return;
            disposed = true;
            alive.Remove(this);
            foreach (var d in Enumerable.Reverse(disposables))
            {
                try { d.Dispose(); }
                catch (Exception e) { Engine.Report(e); }
            }
        }
    }

    [DefaultExecutionOrder(-9999)]
    public class ProjectContext : Context
    {
        private static ProjectContext instance;

        /// <summary>Stands in for the ProjectContext prefab in Resources: the host sets it, with the project's installers on it.</summary>
        public static GameObject Prefab { get; set; }

        /// <summary>The program's one ProjectContext, made from the prefab when first asked for (again after it was destroyed).</summary>
        public static ProjectContext Instance
        {
            get
            {
                if (!instance) Make();
                return instance;
            }
        }

        /// <summary>Whether the program's ProjectContext is alive now (asking for Instance would make one).</summary>
        public static bool HasInstance => instance;

        public override IEnumerable<GameObject> GetRootGameObjects() => new[] { gameObject };

        private static void Make()
        {
            GameObject go;
            bool active = true;
            if (Prefab)
            {
                active = Prefab.activeSelf;
                Prefab.SetActive(false);
                try { go = Object.Instantiate(Prefab); }
                finally { Prefab.SetActive(active); }
            }
            else
            {
                go = new GameObject();
                go.SetActive(false);
            }
            go.name = "ProjectContext";
            Object.DontDestroyOnLoad(go);
            instance = go.GetComponent<ProjectContext>() ?? go.AddComponent<ProjectContext>();
            instance.Run(null, go.transform);
            if (active) go.SetActive(true);
        }

        internal static void Drop()
        {
            instance = null;
            Prefab = null;
        }
    }

    [DefaultExecutionOrder(-9999)]
    public class SceneContext : Context
    {
        public override IEnumerable<GameObject> GetRootGameObjects() =>
            gameObject.scene.GetRootGameObjects().Where(g => !g.GetComponent<ProjectContext>());

        private void Awake() => Run(ProjectContext.Instance.Container, null);
    }

    [DefaultExecutionOrder(-9999)]
    public class GameObjectContext : Context
    {

        public override IEnumerable<GameObject> GetRootGameObjects() => new[] { gameObject };

        [Inject]
        public void Construct(DiContainer parentContainer)
        {
            if (Container == null) Run(parentContainer, transform);
        }
    }

    /// <summary>Injects the object it sits on when that object was made outside the container (plain Instantiate).</summary>
    public class ZenAutoInjecter : MonoBehaviour
    {
        [NonSerialized] private bool injected;

        [Inject]
        public virtual void Construct() => injected = true;

        public virtual void Awake()
        {
            if (injected) return;
            injected = true;
            Context.For(gameObject).InjectGameObject(gameObject);
        }
    }
}
