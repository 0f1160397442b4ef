// Stand-in for Zenject (Extenject): DiContainer — bindings by contract type and id, a child container looking up its parents,
// resolution, injection of [Inject] members, Instantiate and InstantiatePrefab (the clone injected before its Awake).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using UnityEngine;
using UnityEngine.SceneManagement;
using Zenject.Internal;
using Object = UnityEngine.Object;

namespace Zenject
{
    /// <summary>What is asked for, and by whom (for the message when it can't be had).</summary>
    internal readonly struct Need
    {
        public readonly Type Type, Asker;
        public readonly object Id;
        public readonly bool Optional;
        public readonly string Member;
        public Need(Type type, object id, bool optional, Type asker, string member) { Type = type; Id = id; Optional = optional; Asker = asker; Member = member; }

        public override string ToString() => $"'{Type}'{(Id != null ? $" with ID '{Id}'" : "")}" +
            (Asker != null ? $" while building object with type '{Asker}'{(Member != null ? $" (member '{Member}')" : "")}" : " (asked for by a Resolve call)");
    }

    public class DiContainer : IInstantiator
    {
        private readonly Dictionary<Type, List<BindInfo>> bindings = new Dictionary<Type, List<BindInfo>>();
        private readonly List<BindInfo> order = new List<BindInfo>();
        private readonly List<object> injectQueue = new List<object>();
        internal readonly DiContainer parent;
        internal Context context;

        public DiContainer() { }
        public DiContainer(DiContainer parentContainer) { parent = parentContainer; }

        /// <summary>Where objects made from prefabs go when no parent is given: the context's transform, or the scene's root.</summary>
        public Transform DefaultParent { get; set; }

        // ---- binding -------------------------------------------------------------------------------------------

        internal BindInfo AddBinding(IEnumerable<Type> contracts, Type concrete)
        {
            var b = new BindInfo(this) { Concrete = concrete };
            foreach (var c in contracts.Distinct())
            {
                b.Contracts.Add(c);
                if (!bindings.TryGetValue(c, out var list)) bindings[c] = list = new List<BindInfo>();
                list.Add(b);
            }
            order.Add(b);
            return b;
        }

        public ConcreteIdBinder Bind<TContract>() => Bind(typeof(TContract));
        /// <summary>
        /// Only the one- and three-contract generic forms exist in this stub; Zenject also has Bind
        /// with two and with four contract type arguments.
        /// </summary>
        public ConcreteIdBinder Bind<TContract1, TContract2, TContract3>() => Bind(typeof(TContract1), typeof(TContract2), typeof(TContract3));
        public ConcreteIdBinder Bind(params Type[] contractTypes) => new ConcreteIdBinder(AddBinding(contractTypes, null));
        public ConcreteIdBinder BindInterfacesTo<T>() => new ConcreteIdBinder(AddBinding(typeof(T).GetInterfaces(), typeof(T)));
        public ConcreteIdBinder BindInterfacesAndSelfTo<T>() => new ConcreteIdBinder(AddBinding(typeof(T).GetInterfaces().Prepend(typeof(T)), typeof(T)));

        public ConcreteIdBinder Rebind<TContract>()
        {
            if (bindings.TryGetValue(typeof(TContract), out var list))
                foreach (var b in list.Where(b => b.Id == null).ToList()) { list.Remove(b); b.Contracts.Remove(typeof(TContract)); }
            return Bind<TContract>();
        }

        // ---- resolving -----------------------------------------------------------------------------------------

        private List<BindInfo> Local(Type type, object id)
        {
            if (bindings.TryGetValue(type, out var list) && list.Count > 0) return list.Where(b => Equals(b.Id, id)).ToList();
            if (type.IsGenericType && !type.IsGenericTypeDefinition && bindings.TryGetValue(type.GetGenericTypeDefinition(), out var open))
                return open.Where(b => Equals(b.Id, id)).ToList();
            return new List<BindInfo>();
        }

        /// <summary>The closest container that binds the type answers; DiContainer and IInstantiator are the container itself.</summary>
        internal bool TryResolve(Need need, out object value)
        {
            value = null;
            if (need.Id == null && (need.Type == typeof(DiContainer) || need.Type == typeof(IInstantiator))) { value = this; return true; }
            for (var c = this; c != null; c = c.parent)
            {
                var found = c.Local(need.Type, need.Id);
                if (found.Count == 0) continue;
                var all = found.SelectMany(b => b.Get(need.Type, need, null)).ToList();
                if (all.Count > 1) throw new ZenjectException($"Found multiple matches when only one was expected for {need}");
                if (all.Count == 1) { value = all[0]; return true; }
                break;
            }
            if (need.Optional) return false;
            throw new ZenjectException($"Unable to resolve {need}");
        }

        /// <summary>Every object bound to the type in this container only (as Zenject's managers take their lists).</summary>
        internal List<T> ResolveLocalAll<T>()
        {
            var need = new Need(typeof(T), null, true, null, null);
            return order.Where(b => b.Id == null && b.Contracts.Contains(typeof(T))).ToList()
                .SelectMany(b => b.Get(typeof(T), need, null)).OfType<T>().Distinct().ToList();
        }

        internal void ResolveRoots()
        {
            foreach (var b in order.Where(b => b.NonLazy && b.Contracts.Count > 0).ToList())
                b.Get(b.Contracts[0], new Need(b.Contracts[0], b.Id, false, null, null), null);
            while (injectQueue.Count > 0)
            {
                var o = injectQueue[0];
                injectQueue.RemoveAt(0);
                InjectMembers(o, new List<TypeValuePair>());
            }
        }

        public TContract Resolve<TContract>() => (TContract)Resolve(typeof(TContract));
        public object Resolve(Type contractType) { TryResolve(new Need(contractType, null, false, null, null), out var v); return v; }
        public TContract ResolveId<TContract>(object identifier) { TryResolve(new Need(typeof(TContract), identifier, false, null, null), out var v); return (TContract)v; }
        public TContract TryResolve<TContract>() where TContract : class => TryResolve(new Need(typeof(TContract), null, true, null, null), out var v) ? (TContract)v : null;

        // ---- injection -----------------------------------------------------------------------------------------

        internal void QueueForInject(object instance) => injectQueue.Add(instance);

        /// <summary>An object queued for injection (a scene's component) is injected before it is first handed out.</summary>
        internal void LazyInject(object instance)
        {
            for (var c = this; c != null; c = c.parent)
            {
                int i = c.injectQueue.FindIndex(o => ReferenceEquals(o, instance));
                if (i < 0) continue;
                c.injectQueue.RemoveAt(i);
                c.InjectMembers(instance, new List<TypeValuePair>());
                return;
            }
        }

        public void Inject(object injectable) => Inject(injectable, null);

        public void Inject(object injectable, IEnumerable<object> extraArgs)
        {
            injectQueue.RemoveAll(o => ReferenceEquals(o, injectable));
            var args = Args(extraArgs);
            InjectMembers(injectable, args);
            CheckUnused(args, injectable.GetType());
        }

        public void InjectGameObject(GameObject gameObject)
        {
            var list = new List<MonoBehaviour>();
            Context.Injectables(gameObject, list, false);
            foreach (var mb in list) Inject(mb);
        }

        private bool TryValue(ReflectionTypeAnalyzer.Member m, List<TypeValuePair> args, Type asker, out object value)
        {
            int i = m.Id == null ? args.FindIndex(a => m.Type.IsAssignableFrom(a.Type)) : -1;
            if (i >= 0) { value = args[i].Value; args.RemoveAt(i); return true; }
            if (TryResolve(new Need(m.Type, m.Id, m.Optional, asker, m.Name), out value)) return true;
            value = m.HasDefault ? m.Default : null;
            return false;
        }

        private object[] Values(ReflectionTypeAnalyzer.Member[] ps, List<TypeValuePair> args, Type asker) =>
            ps.Select(p => { TryValue(p, args, asker, out var v); return v; }).ToArray();

        internal void InjectMembers(object o, List<TypeValuePair> args)
        {
            var type = o.GetType();
            var info = ReflectionTypeAnalyzer.Of(type);
            foreach (var m in info.Members)
                if (TryValue(m, args, type, out var v)) m.Set(o, v);
            foreach (var m in info.Methods)
            {
                var values = Values(m.Params, args, type);
                Call(() => m.Info.Invoke(o, values));
            }
        }

        internal static void CheckUnused(List<TypeValuePair> args, Type type)
        {
            if (args.Count > 0)
                throw new ZenjectException($"Passed unnecessary parameters when injecting into type '{type}': {string.Join(", ", args.Select(a => a.Type.Name))}");
        }

        private static List<TypeValuePair> Args(IEnumerable<object> extraArgs) => (extraArgs ?? Enumerable.Empty<object>())
            .Select(a => a == null ? throw new ZenjectException("A null extra argument has no type to match; use InstantiateExplicit") : new TypeValuePair(a.GetType(), a))
            .ToList();

        private static object Call(Func<object> call)
        {
            try { return call(); }
            catch (TargetInvocationException e) when (e.InnerException != null)
            {
                ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                throw;
            }
        }

        // ---- instantiation -------------------------------------------------------------------------------------

        /// <summary>Calls the constructor (arguments from the extra ones by type, the rest resolved); members are injected after.</summary>
        internal object Construct(Type type, List<TypeValuePair> args)
        {
            if (type.IsAbstract || type.IsInterface) throw new ZenjectException($"Can't instantiate the abstract type '{type}'");
            if (typeof(Component).IsAssignableFrom(type)) throw new ZenjectException($"'{type}' is a component: it comes from a prefab or the hierarchy, not from new");
            if (typeof(ScriptableObject).IsAssignableFrom(type)) return ScriptableObject.CreateInstance(type);
            var info = ReflectionTypeAnalyzer.Of(type);
            if (info.Constructor == null) return Activator.CreateInstance(type);
            var values = Values(info.ConstructorParams, args, type);
            return Call(() => info.Constructor.Invoke(values));
        }

        public T Instantiate<T>() => (T)Instantiate(typeof(T), null);
        public T Instantiate<T>(IEnumerable<object> extraArgs) => (T)Instantiate(typeof(T), extraArgs);
        public object Instantiate(Type concreteType) => Instantiate(concreteType, null);
        public object Instantiate(Type concreteType, IEnumerable<object> extraArgs) => InstantiateExplicit(concreteType, Args(extraArgs));

        public object InstantiateExplicit(Type concreteType, List<TypeValuePair> extraArgs)
        {
            var args = new List<TypeValuePair>(extraArgs ?? new List<TypeValuePair>());
            var o = Construct(concreteType, args);
            InjectMembers(o, args);
            CheckUnused(args, concreteType);
            return o;
        }

        public GameObject InstantiatePrefab(Object prefab) => Prefab(prefab, null, null, null, null, null, out _);
        public GameObject InstantiatePrefab(Object prefab, Transform parentTransform) => Prefab(prefab, parentTransform, null, null, null, null, out _);
        public GameObject InstantiatePrefab(Object prefab, Vector3 position, Quaternion rotation, Transform parentTransform) =>
            Prefab(prefab, parentTransform, position, rotation, null, null, out _);

        public T InstantiatePrefabForComponent<T>(Object prefab) => (T)PrefabFor(typeof(T), prefab, null, null, null, null);
        public T InstantiatePrefabForComponent<T>(Object prefab, IEnumerable<object> extraArgs) => (T)PrefabFor(typeof(T), prefab, null, null, null, Args(extraArgs));
        public T InstantiatePrefabForComponent<T>(Object prefab, Transform parentTransform) => (T)PrefabFor(typeof(T), prefab, parentTransform, null, null, null);
        public T InstantiatePrefabForComponent<T>(Object prefab, Transform parentTransform, IEnumerable<object> extraArgs) =>
            (T)PrefabFor(typeof(T), prefab, parentTransform, null, null, Args(extraArgs));
        public T InstantiatePrefabForComponent<T>(Object prefab, Vector3 position, Quaternion rotation, Transform parentTransform) =>
            (T)PrefabFor(typeof(T), prefab, parentTransform, position, rotation, null);
        public T InstantiatePrefabForComponent<T>(Object prefab, Vector3 position, Quaternion rotation, Transform parentTransform, IEnumerable<object> extraArgs) =>
            (T)PrefabFor(typeof(T), prefab, parentTransform, position, rotation, Args(extraArgs));

        /// <summary>found, when given, gets the component before the clone is injected (so a single instance is known first).</summary>
        internal object PrefabFor(Type component, Object prefab, Transform parent, Vector3? position, Quaternion? rotation, List<TypeValuePair> args,
            Action<object> found = null)
        {
            Prefab(prefab, parent, position, rotation, component, args, out var target, found);
            return target;
        }

        /// <summary>
        /// Clones the prefab while it is inactive, injects every component of the clone (the one asked for gets the extra
        /// arguments), then activates the clone as the prefab was, so that injection comes before Awake, as in Zenject.
        /// </summary>
        private GameObject Prefab(Object prefab, Transform parent, Vector3? position, Quaternion? rotation, Type component, List<TypeValuePair> args, out object target,
            Action<object> found = null)
        {
            if (!prefab) throw new ZenjectException($"Can't instantiate a null prefab{(component != null ? $" for '{component}'" : "")}");
            var src = prefab as GameObject ?? ((Component)prefab).gameObject;
            bool wasActive = src.activeSelf, placeholder = src.isPlaceholder;
            GameObject go;
            parent = parent != null ? parent : DefaultParent;
            src.isPlaceholder = false;
            src.SetActive(false);
            try
            {
                go = position.HasValue ? Object.Instantiate(src, position.Value, rotation ?? Quaternion.identity, parent) : Object.Instantiate(src, parent, false);
            }
            finally
            {
                src.SetActive(wasActive);
                src.isPlaceholder = placeholder;
            }
            if (parent == null && context is SceneContext sc) SceneManager.MoveGameObjectToScene(go, sc.gameObject.scene);
            target = null;
            if (component != null)
            {
                target = go.GetComponentsInChildren(component, true).FirstOrDefault();
                if (target == null) throw new ZenjectException($"Could not find a component of type '{component}' on the prefab '{src.name}'");
                found?.Invoke(target);
            }
            var list = new List<MonoBehaviour>();
            Context.Injectables(go, list, false);
            foreach (var mb in list)
            {
                var a = ReferenceEquals(mb, target) ? args ?? new List<TypeValuePair>() : new List<TypeValuePair>();
                InjectMembers(mb, a);
                CheckUnused(a, mb.GetType());
            }
            if (wasActive || placeholder) go.SetActive(true);
            return go;
        }

        /// <summary>The group object that UnderTransformGroup names: under the default parent, or a scene root of that name.</summary>
        internal Transform TransformGroup(string name)
        {
            if (DefaultParent == null) return (GameObject.Find("/" + name) ?? new GameObject(name)).transform;
            var found = DefaultParent.Find(name);
            if (found != null) return found;
            var go = new GameObject(name);
            go.transform.SetParent(DefaultParent, false);
            return go.transform;
        }

        internal IEnumerable<GameObject> HierarchyRoots() => context != null ? context.GetRootGameObjects()
            : Enumerable.Range(0, SceneManager.sceneCount).SelectMany(i => SceneManager.GetSceneAt(i).GetRootGameObjects());

        // ---- factories and pools -------------------------------------------------------------------------------

        public FactoryBinder BindFactory<TContract, TFactory>() where TFactory : PlaceholderFactory<TContract> =>
            FactoryBinder.Make(this, typeof(TFactory), typeof(TFactory), typeof(TContract));
        /// <summary>
        /// This stub has BindFactory only for zero, one and four parameters, while Zenject also
        /// offers the arities in between.
        /// </summary>
        public FactoryBinder BindFactory<TParam1, TContract, TFactory>() where TFactory : PlaceholderFactory<TParam1, TContract> =>
            FactoryBinder.Make(this, typeof(TFactory), typeof(TFactory), typeof(TContract), typeof(TParam1));
        public FactoryBinder BindFactory<TParam1, TParam2, TParam3, TParam4, TContract, TFactory>() where TFactory : PlaceholderFactory<TParam1, TParam2, TParam3, TParam4, TContract> =>
            FactoryBinder.Make(this, typeof(TFactory), typeof(TFactory), typeof(TContract), typeof(TParam1), typeof(TParam2), typeof(TParam3), typeof(TParam4));

        /// <summary>Binds IFactory&lt;TContract&gt;; FromFactory names the class that makes the objects.</summary>
        public FactoryBinder BindIFactory<TContract>() => FactoryBinder.Make(this, typeof(IFactory<TContract>), typeof(PlaceholderFactory<TContract>), typeof(TContract));

        public MemoryPoolBinder BindMemoryPool<TItemContract, TPoolContract>() where TPoolContract : IMemoryPool =>
            new MemoryPoolBinder(AddBinding(new[] { typeof(TPoolContract) }, typeof(TPoolContract)), typeof(TItemContract));
    }
}
