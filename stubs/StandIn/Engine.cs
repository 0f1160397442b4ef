// The engine stand-in's own driving class, outside Unity's API: reset, the scene list, the frame loop with simulated
// time, prefabs and placeholders, and the messages that physics or a player would send. Used by the host and the tests.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using Object = UnityEngine.Object;

namespace StandIn
{
    public static class Engine
    {
        internal sealed class SceneData
        {
            public string Name;
            public int BuildIndex = -1;
            public bool Loaded;
            public int Handle;
        }

        private static readonly List<GameObject> objects = new List<GameObject>();
        private static readonly List<ScriptableObject> assets = new List<ScriptableObject>();
        private static readonly Dictionary<int, SceneData> scenes = new Dictionary<int, SceneData>();
        private static readonly Dictionary<string, Action> sceneBuilders = new Dictionary<string, Action>();
        private static readonly List<string> sceneNames = new List<string>();
        private static readonly List<(string name, LoadSceneMode mode, AsyncOperation op)> pendingScenes = new List<(string, LoadSceneMode, AsyncOperation)>();
        private static readonly List<MonoBehaviour> pendingStarts = new List<MonoBehaviour>();
        private static readonly List<Coroutine> coroutines = new List<Coroutine>();
        private static readonly List<(Object obj, float due)> destroyQueue = new List<(Object, float)>();
        private static readonly List<(AsyncOperation op, Action load)> heldOperations = new List<(AsyncOperation, Action)>();
        private static int nextSceneHandle;
        private static SceneData building;
        private static float fixedAccumulator;
        private static Scene activeScene, dontDestroyScene;

        /// <summary>Where Debug.Log and its kin write; standard output unless a test sets another writer.</summary>
        public static TextWriter Output { get; set; } = Console.Out;
        /// <summary>The simulated seconds that one frame advances (before Time.timeScale).</summary>
        public static float FrameStep { get; set; } = 1f / 60f;
        /// <summary>While true, new GameObjects are assets (prefabs): they get no messages until instantiated.</summary>
        public static bool CreatingAssets { get; set; }
        public static bool QuitRequested { get; private set; }
        public static int ExitCode { get; private set; }
        /// <summary>The exceptions that the game's messages threw this run (Unity logs them and goes on).</summary>
        public static List<Exception> Exceptions { get; } = new List<Exception>();

        /// <summary>Raised at each frame's phases, for the stand-ins that run on the main loop (UniRx, DOTween, ...); kept across Reset.</summary>
        public static event Action FixedUpdated, Updated, LateUpdated, EndOfFrame;
        /// <summary>Raised when the game asks for a scene: its name and mode.</summary>
        public static event Action<string, LoadSceneMode> SceneRequested;
        /// <summary>Raised by Reset, so that the other stand-ins drop their static state.</summary>
        public static event Action Resetting;

        public static Scene ActiveScene => activeScene;

        public static void Reset()
        {
            Resetting?.Invoke();
            foreach (var go in objects.ToList()) MarkDestroyed(go);
            objects.Clear(); assets.Clear(); scenes.Clear(); sceneBuilders.Clear(); sceneNames.Clear(); pendingScenes.Clear();
            pendingStarts.Clear(); coroutines.Clear(); destroyQueue.Clear(); heldOperations.Clear();
            Exceptions.Clear();
            building = null; fixedAccumulator = 0f; QuitRequested = false; ExitCode = 0; CreatingAssets = false;
            SceneRequested = null;
            Time.Reset(); Application.Reset(); SceneManager.Reset();
            activeScene = NewScene("Untitled", -1, true);
            dontDestroyScene = NewScene("DontDestroyOnLoad", -1, true);
        }

        static Engine() => Reset();

        // ---- scenes -------------------------------------------------------------------------------------------

        /// <summary>Adds a scene to the build's list: its name and what creates its root objects.</summary>
        public static void RegisterScene(string name, Action createRoots)
        {
            if (!sceneBuilders.ContainsKey(name)) sceneNames.Add(name);
            sceneBuilders[name] = createRoots;
        }

        /// <summary>Loads a scene now, as the player loads the first scene of the build.</summary>
        public static void LoadNow(string name, LoadSceneMode mode = LoadSceneMode.Single) => LoadScene(name, mode, null);

        private static Scene NewScene(string name, int buildIndex, bool loaded)
        {
            var data = new SceneData { Name = name, BuildIndex = buildIndex, Loaded = loaded, Handle = ++nextSceneHandle };
            scenes[data.Handle] = data;
            return new Scene { handleValue = data.Handle };
        }

        internal static SceneData SceneInfo(Scene s) => scenes.TryGetValue(s.handleValue, out var d) ? d : null;
        internal static IEnumerable<Scene> LoadedScenes() => scenes.Values.Where(d => d.Loaded && d.Handle != dontDestroyScene.handleValue).Select(d => new Scene { handleValue = d.Handle });
        internal static IEnumerable<GameObject> RootsOf(Scene s) => objects.Where(g => !g.isDestroyed && !g.isAsset && g.transform.parent == null && g.sceneRef == s);
        internal static int RootIndex(GameObject go) => RootsOf(go.sceneRef).ToList().IndexOf(go);

        internal static bool SetActiveScene(Scene s)
        {
            if (!s.isLoaded) return false;
            var old = activeScene;
            activeScene = s;
            if (old != s) SceneManager.RaiseActiveChanged(old, s);
            return true;
        }

        internal static void RequestScene(string name, LoadSceneMode mode, AsyncOperation op)
        {
            SceneRequested?.Invoke(name, mode);
            pendingScenes.Add((name, mode, op));
        }

        internal static void TryCompleteAsync(AsyncOperation op)
        {
            var held = heldOperations.FirstOrDefault(h => h.op == op);
            if (held.op == null) return;
            heldOperations.Remove(held);
            pendingScenes.Add((null, LoadSceneMode.Single, op));
            op.onActivate = held.load;
        }

        private static void ProcessPendingScenes()
        {
            var batch = pendingScenes.ToList();
            pendingScenes.Clear();
            foreach (var (name, mode, op) in batch)
            {
                if (name == null) { op.onActivate?.Invoke(); continue; }
                if (op != null && !op.allowSceneActivation)
                {
                    heldOperations.Add((op, () => LoadScene(name, mode, op)));
                    continue;
                }
                LoadScene(name, mode, op);
            }
        }

        private static void LoadScene(string name, LoadSceneMode mode, AsyncOperation op)
        {
            if (name == null || !sceneBuilders.TryGetValue(name, out var createRoots))
            {
                Debug.LogError($"Scene '{name}' couldn't be loaded because it has not been added to the build settings or the AssetBundle has not been loaded.");
                return;
            }
            if (mode == LoadSceneMode.Single)
                foreach (var s in LoadedScenes().ToList()) Unload(s);
            var scene = NewScene(name, sceneNames.IndexOf(name), false);
            var data = SceneInfo(scene);
            var outer = building;
            building = data;
            try { createRoots(); }
            catch (Exception e) { Report(e); }
            finally { building = outer; }
            data.Loaded = true;
            if (mode == LoadSceneMode.Single || !activeScene.isLoaded) SetActiveScene(scene);
            Time.levelLoadTime = Time.scaledTime;
            Activate(RootsOf(scene).ToList());
            SceneManager.RaiseLoaded(scene, mode);
            op?.Complete();
            // a coroutine that waits on the load goes on as it completes, before the scene's objects start (Unity resumes it in its
            // preloading step, which comes before the frame's Start calls)
            if (op != null) ResumeCoroutines(w => w == op);
        }

        private static void Unload(Scene s)
        {
            foreach (var root in RootsOf(s).ToList()) DestroyNow(root);
            SceneInfo(s).Loaded = false;
            SceneManager.RaiseUnloaded(s);
        }

        internal static void MoveToScene(GameObject go, Scene s)
        {
            if (go.transform.parent == null) go.sceneRef = s;
        }

        internal static void MarkDontDestroyOnLoad(GameObject root) => root.sceneRef = dontDestroyScene;

        // ---- objects ------------------------------------------------------------------------------------------

        internal static void Register(GameObject go)
        {
            go.sceneRef = building != null ? new Scene { handleValue = building.Handle } : activeScene;
            objects.Add(go);
        }

        internal static bool IsLive(GameObject go) => !go.isAsset && (SceneInfo(go.scene)?.Loaded ?? false);
        internal static IEnumerable<GameObject> LiveObjects() => objects.Where(g => !g.isDestroyed && !g.isAsset).ToList();
        internal static IEnumerable<GameObject> LiveRoots() => LiveObjects().Where(g => g.transform.parent == null);

        internal static IEnumerable<Object> FindObjects(Type type, bool includeInactive)
        {
            if (typeof(ScriptableObject).IsAssignableFrom(type))
                return assets.Where(a => !a.isDestroyed && type.IsInstanceOfType(a)).ToList();
            var live = LiveObjects().Where(g => includeInactive || g.activeInHierarchy);
            if (type == typeof(GameObject)) return live.ToList();
            return live.SelectMany(g => g.GetComponents(type))
                .Where(c => includeInactive || !(c is Behaviour b) || b.enabled || !(c is MonoBehaviour)).Cast<Object>().ToList();
        }

        internal static void ScriptableObjectCreated(ScriptableObject so)
        {
            assets.Add(so);
            Messages.Call(so, "Awake");
            Messages.Call(so, "OnEnable");
        }

        internal static void ComponentAdded(Component c)
        {
            if (c is MonoBehaviour mb && c.gameObject.activeInHierarchy) Activate(mb);
        }

        internal static void EnabledChanged(Behaviour b)
        {
            if (!(b is MonoBehaviour mb) || !mb.awoken || !mb.gameObject.activeInHierarchy) return;
            if (mb.enabled && !mb.onEnableCalled)
            {
                mb.onEnableCalled = true;
                Messages.Call(mb, "OnEnable");
                if (!mb.started) pendingStarts.Add(mb);
            }
            else if (!mb.enabled && mb.onEnableCalled)
            {
                mb.onEnableCalled = false;
                Messages.Call(mb, "OnDisable");
            }
        }

        private static IEnumerable<MonoBehaviour> Behaviours(GameObject go, bool activeOnly)
        {
            if (activeOnly && !go.activeSelf) yield break;
            foreach (var c in go.components.ToList())
                if (c is MonoBehaviour mb && !mb.isDestroyed) yield return mb;
            foreach (var child in go.transform.children.ToList())
                foreach (var mb in Behaviours(child.gameObject, activeOnly))
                    yield return mb;
        }

        private static int Order(MonoBehaviour mb) =>
            mb.GetType().GetCustomAttribute<DefaultExecutionOrder>(true)?.order ?? 0;

        private static void Activate(List<GameObject> roots) =>
            Activate(roots.SelectMany(r => Behaviours(r, true)).OrderBy(Order).ToArray());

        private static void Activate(params MonoBehaviour[] list)
        {
            foreach (var mb in list)
            {
                if (mb.isDestroyed || !mb.gameObject.activeInHierarchy) continue;
                if (!mb.awoken)
                {
                    mb.awoken = true;
                    Messages.Call(mb, "Awake");
                }
                if (mb.enabled && !mb.onEnableCalled && !mb.isDestroyed && mb.gameObject.activeInHierarchy)
                {
                    mb.onEnableCalled = true;
                    Messages.Call(mb, "OnEnable");
                }
                if (!mb.started) pendingStarts.Add(mb);
            }
        }

        internal static void HierarchyActivationChanged(GameObject go, bool active)
        {
            if (active)
            {
                Activate(new List<GameObject> { go });
                return;
            }
            foreach (var mb in Behaviours(go, false))
            {
                StopCoroutines(mb, c => true);
                if (mb.onEnableCalled)
                {
                    mb.onEnableCalled = false;
                    Messages.Call(mb, "OnDisable");
                }
            }
        }

        internal static void ScheduleDestroy(Object obj, float delay) => destroyQueue.Add((obj, Time.time + delay));

        internal static void DestroyNow(Object obj)
        {
            if (obj is null || obj.isDestroyed) return;
            switch (obj)
            {
                case GameObject go:
                    if (go.activeInHierarchy) HierarchyActivationChanged(go, false);
                    foreach (var mb in Behaviours(go, false))
                        if (mb.awoken) Messages.Call(mb, "OnDestroy");
                    go.transform.parentTransform?.children.Remove(go.transform);
                    MarkDestroyed(go);
                    break;
                case Transform t:
                    Debug.LogError("Destroying the transform component is not allowed.");
                    break;
                case Component c:
                    if (c is MonoBehaviour m)
                    {
                        StopCoroutines(m, x => true);
                        if (m.onEnableCalled) { m.onEnableCalled = false; Messages.Call(m, "OnDisable"); }
                        if (m.awoken) Messages.Call(m, "OnDestroy");
                    }
                    c.isDestroyed = true;
                    c.gameObject?.components.Remove(c);
                    break;
                case ScriptableObject so:
                    Messages.Call(so, "OnDisable");
                    Messages.Call(so, "OnDestroy");
                    so.isDestroyed = true;
                    assets.Remove(so);
                    break;
                default:
                    obj.isDestroyed = true;
                    break;
            }
        }

        private static void MarkDestroyed(GameObject go)
        {
            foreach (var child in go.transform.children.ToList()) MarkDestroyed(child.gameObject);
            foreach (var c in go.components) c.isDestroyed = true;
            go.isDestroyed = true;
            objects.Remove(go);
        }

        // ---- coroutines ---------------------------------------------------------------------------------------

        private sealed class NextFrame { public int Frame; }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            if (!owner || !owner.gameObject.activeInHierarchy)
            {
                Debug.LogError($"Coroutine couldn't be started because the the game object '{owner?.name}' is inactive!");
                return null;
            }
            var c = new Coroutine { owner = owner, Root = routine };
            c.stack.Push(routine);
            coroutines.Add(c);
            Advance(c);
            return c;
        }

        internal static void StopCoroutines(MonoBehaviour owner, Func<Coroutine, bool> which)
        {
            foreach (var c in coroutines.Where(c => c.owner == (object)owner && which(c)).ToList()) Finish(c);
        }

        private static void Finish(Coroutine c)
        {
            c.done = true;
            coroutines.Remove(c);
        }

        private static void Advance(Coroutine c)
        {
            while (!c.done)
            {
                if (!c.owner || !c.owner.gameObject.activeInHierarchy) { Finish(c); return; }
                var top = c.stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception e) { Report(e); Finish(c); return; }
                if (!moved)
                {
                    c.stack.Pop();
                    if (c.stack.Count == 0) { Finish(c); return; }
                    continue;
                }
                var y = top.Current;
                switch (y)
                {
                    case WaitForSeconds ws:
                        c.waitingOn = ws; c.resumeAt = Time.time + ws.seconds; return;
                    case WaitForFixedUpdate _:
                    case WaitForEndOfFrame _:
                    case AsyncOperation _:
                    case CustomYieldInstruction _:
                        c.waitingOn = y; return;
                    case Coroutine other:
                        if (other.done) continue;
                        c.waitingOn = other; return;
                    case IEnumerator nested:
                        c.stack.Push(nested); continue;
                    default:
                        c.waitingOn = new NextFrame { Frame = Time.frameCount }; return;
                }
            }
        }

        private static void ResumeCoroutines(Func<object, bool> ready)
        {
            foreach (var c in coroutines.ToList())
            {
                if (c.done) continue;
                if (!c.owner || !c.owner.gameObject.activeInHierarchy) { Finish(c); continue; }
                if (!ready(c.waitingOn) || (c.waitingOn is WaitForSeconds && Time.time < c.resumeAt)) continue;
                c.waitingOn = null;
                Advance(c);
            }
        }

        private static bool ReadyAfterUpdate(object w) => w switch
        {
            NextFrame n => n.Frame < Time.frameCount,
            WaitForSeconds _ => true,
            Coroutine other => other.done,
            AsyncOperation op => op.isDone,
            CustomYieldInstruction cy => !cy.keepWaiting,
            _ => false
        };

        // ---- the frame loop -----------------------------------------------------------------------------------

        /// <summary>Runs whole frames: scene loads asked for, Start, FixedUpdate, Update, coroutines, LateUpdate, destroys.</summary>
        public static void Step(int frames = 1)
        {
            for (int i = 0; i < frames && !QuitRequested; i++) Frame();
        }

        /// <summary>Runs frames until the simulated time has advanced by the given seconds.</summary>
        public static void Advance(float seconds)
        {
            float until = Time.unscaledTimeValue + seconds - FrameStep * 0.5f;
            while (Time.unscaledTimeValue < until && !QuitRequested) Frame();
        }

        private static void Frame()
        {
            ProcessPendingScenes();
            Time.frames++;
            Time.unscaledFrameDelta = FrameStep;
            Time.unscaledTimeValue += FrameStep;
            Time.frameDelta = FrameStep * Time.timeScale;
            Time.scaledTime += Time.frameDelta;

            RunStarts();

            fixedAccumulator += Time.frameDelta;
            // Every fixed step the accumulator owes runs in this frame; Unity caps a frame's
            // catch-up at Time.maximumDeltaTime, so a long frame there runs fewer fixed steps.
            while (fixedAccumulator >= Time.fixedDeltaTime - 1e-6f && Time.fixedDeltaTime > 0f)
            {
                fixedAccumulator -= Time.fixedDeltaTime;
                Time.inFixedStep = true;
                Time.fixedTimeValue += Time.fixedDeltaTime;
                ForEachRunning("FixedUpdate");
                Simulate(Time.fixedDeltaTime);
                Guard(FixedUpdated);
                Time.inFixedStep = false;
                ResumeCoroutines(w => w is WaitForFixedUpdate);
            }

            ForEachRunning("Update");
            ResumeCoroutines(ReadyAfterUpdate);
            Guard(Updated);
            RunStarts(); // what Update enabled starts before its first LateUpdate, as in Unity
            ForEachRunning("LateUpdate");
            Guard(LateUpdated);
            ResumeCoroutines(w => w is WaitForEndOfFrame);
            Guard(EndOfFrame);

            foreach (var d in destroyQueue.ToList())
            {
                if (Time.time + 1e-6f < d.due) continue;
                destroyQueue.Remove(d);
                DestroyNow(d.obj);
            }
        }

        /// <summary>The plain physics step after FixedUpdate: agents walk, bodies move by their velocity, touching colliders send their messages.</summary>
        private static void Simulate(float dt)
        {
            var active = LiveObjects().Where(g => g.activeInHierarchy).ToList();
            foreach (var agent in active.SelectMany(g => g.GetComponents<UnityEngine.AI.NavMeshAgent>())) agent.Move(dt);
            foreach (var body in active.SelectMany(g => g.GetComponents<Rigidbody2D>())) body.Move(dt);
            Physics2D.Contacts(active);
        }

        private static void Guard(Action hook)
        {
            if (hook == null) return;
            foreach (Action a in hook.GetInvocationList())
            {
                try { a(); }
                catch (Exception e) { Report(e); }
            }
        }

        private static void RunStarts()
        {
            while (pendingStarts.Count > 0)
            {
                var batch = pendingStarts.ToList();
                pendingStarts.Clear();
                foreach (var mb in batch)
                {
                    if (mb.started || mb.isDestroyed || !mb.enabled || !mb.gameObject.activeInHierarchy) continue;
                    mb.started = true;
                    Messages.Call(mb, "Start");
                }
            }
        }

        /// <summary>
        /// Objects go in the order they were registered, and each object's components in the order
        /// they were attached, with no regard to DefaultExecutionOrder; Unity runs FixedUpdate,
        /// Update and LateUpdate in the script execution order.
        /// </summary>
        private static void ForEachRunning(string message)
        {
            foreach (var go in objects.ToArray())
            {
                if (go.isDestroyed || !go.activeInHierarchy) continue;
                foreach (var c in go.components.ToArray())
                    if (c is MonoBehaviour mb && mb.started && mb.enabled && !mb.isDestroyed && go.activeInHierarchy && Messages.Has(mb, message))
                        Messages.Call(mb, message);
            }
        }

        // ---- boot ---------------------------------------------------------------------------------------------

        /// <summary>
        /// Calls the assembly's static [RuntimeInitializeOnLoadMethod] methods as the player does at boot: with afterSceneLoad
        /// false those of the early kinds (SubsystemRegistration, AfterAssembliesLoaded, BeforeSplashScreen, BeforeSceneLoad,
        /// in that order), with it true the AfterSceneLoad ones.
        /// </summary>
        public static void RunInitializeOnLoadMethods(Assembly assembly, bool afterSceneLoad)
        {
            Type[] types;
            try { types = assembly.GetTypes(); }
            catch (ReflectionTypeLoadException e) { types = e.Types.Where(t => t != null).ToArray(); }
            var phase = new[] { RuntimeInitializeLoadType.SubsystemRegistration, RuntimeInitializeLoadType.AfterAssembliesLoaded,
                RuntimeInitializeLoadType.BeforeSplashScreen, RuntimeInitializeLoadType.BeforeSceneLoad, RuntimeInitializeLoadType.AfterSceneLoad };
            var calls = types.Where(t => !t.ContainsGenericParameters)
                .SelectMany(t => t.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                .Select(m => (m, a: m.GetCustomAttribute<RuntimeInitializeOnLoadMethodAttribute>(false)))
                .Where(x => x.a != null && x.m.GetParameters().Length == 0 && (x.a.loadType == RuntimeInitializeLoadType.AfterSceneLoad) == afterSceneLoad)
                .OrderBy(x => Array.IndexOf(phase, x.a.loadType)).ToList();
            foreach (var (m, _) in calls)
            {
                try { m.Invoke(null, null); }
                catch (TargetInvocationException e) { Report(e.InnerException ?? e); }
            }
        }

        // ---- what the player or the physics would send ----------------------------------------------------------

        /// <summary>
        /// Sends a message (OnTriggerEnter2D, OnCollisionExit2D, ...) to every MonoBehaviour of an active object; disabled ones
        /// get it too, as Unity sends the physics messages to them; an inactive object only when asked (a collider's exit as it is turned off).
        /// </summary>
        public static void Send(GameObject target, string message, object argument = null, bool inactiveToo = false)
        {
            if (!target || !(target.activeInHierarchy || inactiveToo)) return;
            foreach (var c in target.components.ToArray())
                if (c is MonoBehaviour mb && !mb.isDestroyed) Messages.Call(mb, message, argument);
        }

        /// <summary>
        /// The Collision2D that the physics would hand to the receiving collider's object when the other collider hits it: one
        /// contact on the other's surface nearest the receiver, its normal pointing towards the receiver.
        /// </summary>
        public static Collision2D Collision(Collider2D receiver, Collider2D other, Vector2 relativeVelocity = default)
        {
            Vector2 self = receiver.bounds.center, point = other.ClosestPoint(self);
            var normal = (self - point).sqrMagnitude > 1e-12f ? (self - point).normalized : (self - (Vector2)other.bounds.center).normalized;
            var contact = new ContactPoint2D { point = point, normal = normal, relativeVelocity = relativeVelocity, collider = other, otherCollider = receiver };
            return new Collision2D { collider = other, otherCollider = receiver, relativeVelocity = relativeVelocity, contactPoints = new[] { contact } };
        }

        internal static void RequestQuit(int code)
        {
            QuitRequested = true;
            ExitCode = code;
        }

        internal static void Report(Exception e)
        {
            Exceptions.Add(e);
            Debug.LogException(e);
        }

        // ---- prefabs and placeholders -------------------------------------------------------------------------

        /// <summary>Makes a prefab: a GameObject outside every scene that gets no messages until it is instantiated.</summary>
        public static GameObject Prefab(string name, params Type[] components)
        {
            bool was = CreatingAssets;
            CreatingAssets = true;
            try { return new GameObject(name, components); }
            finally { CreatingAssets = was; }
        }

        /// <summary>
        /// Loads an object as Unity loads it from a scene or a prefab: each serialized field of a UnityEngine.Object type that is
        /// still null gets a blank placeholder of its type, each [Serializable] plain field a new instance, to a depth of five.
        /// </summary>
        public static T Load<T>(T root) where T : Object
        {
            var go = root as GameObject ?? (root as Component)?.gameObject;
            bool was = CreatingAssets;
            CreatingAssets = go == null || go.isAsset; // a placeholder made for an asset (a prefab, a ScriptableObject) is an asset too
            try
            {
                if (go != null)
                    foreach (var c in go.GetComponentsInChildren<Component>(true)) Fill(c, 0);
                else Fill(root, 0);
            }
            finally { CreatingAssets = was; }
            return root;
        }

        private static void Fill(object target, int depth)
        {
            if (target == null || depth >= 5) return;
            foreach (var f in Cloner.SerializedFields(target.GetType()))
            {
                if (f.DeclaringType.Assembly == typeof(Object).Assembly) continue;
                var t = f.FieldType;
                if (f.GetValue(target) is IDictionary entries) // a dictionary (Odin's or the game's): its entries as the file holds them
                    foreach (var v in entries.Values) if (v != null && !(v is Object)) Fill(v, depth + 1);
                if (!Cloner.IsSerializableType(t)) continue;
                var value = f.GetValue(target);
                if (t.IsArray)
                {
                    if (value == null) f.SetValue(target, Array.CreateInstance(t.GetElementType(), 0));
                    continue;
                }
                if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
                {
                    if (value == null) f.SetValue(target, Activator.CreateInstance(t));
                    continue;
                }
                if (typeof(Object).IsAssignableFrom(t))
                {
                    if (value is Object o && !(o is null)) continue;
                    // A null reference field gets a blank placeholder here, so code that reads it
                    // finds an object; in Unity an unassigned reference field stays null after
                    // loading.
                    var made = Placeholder(t, f.Name, depth);
                    if (made != null) f.SetValue(target, made);
                    continue;
                }
                if (t == typeof(string) && value == null) f.SetValue(target, ""); // Unity's serializer gives a string "", never null
                if (t.IsPrimitive || t.IsEnum || t == typeof(string) || t.IsValueType) continue;
                if (Cloner.IsSerializedDictionary(t))
                {
                    if (value == null) f.SetValue(target, Activator.CreateInstance(t, true));
                    continue;
                }
                if (value == null)
                {
                    try { value = Activator.CreateInstance(t, true); }
                    catch (MissingMethodException) { value = System.Runtime.Serialization.FormatterServices.GetUninitializedObject(t); } // as Unity's serializer, without a constructor
                    f.SetValue(target, value);
                }
                Fill(value, depth + 1);
            }
        }

        private static Object Placeholder(Type t, string fieldName, int depth)
        {
            if (t.IsAbstract || t.IsInterface || t.ContainsGenericParameters) return null;
            if (t == typeof(GameObject)) return Blank(fieldName);
            if (typeof(Component).IsAssignableFrom(t))
            {
                var go = Blank(fieldName);
                var c = typeof(Transform).IsAssignableFrom(t) ? go.AddComponent(t) : go.AddComponent(t);
                Fill(c, depth + 1);
                return c;
            }
            if (typeof(ScriptableObject).IsAssignableFrom(t))
            {
                var so = ScriptableObject.CreateInstance(t);
                so.name = fieldName;
                bool was = CreatingAssets;
                CreatingAssets = true;
                try { Fill(so, depth + 1); }
                finally { CreatingAssets = was; }
                return so;
            }
            try
            {
                var o = (Object)Activator.CreateInstance(t, true);
                o.name = fieldName;
                return o;
            }
            catch (MissingMethodException) { return null; }
        }

        private static GameObject Blank(string name)
        {
            var go = new GameObject(name);
            go.SetActiveSilently(false);
            go.isPlaceholder = true;
            return go;
        }
    }
}
