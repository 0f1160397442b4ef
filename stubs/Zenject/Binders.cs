// Stand-in for Zenject (Extenject): one binding and how it makes its objects (FromNew, FromInstance, FromComponentInHierarchy,
// FromComponentsOn, FromComponentInNewPrefab, a pool), with the fluent binders that set it up (To, WithId, AsSingle, NonLazy ...).
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Zenject
{
    internal enum From { New, Instance, Hierarchy, ComponentsOn, Prefab, Method }

    internal sealed class BindInfo
    {
        public readonly DiContainer Container;
        public readonly List<Type> Contracts = new List<Type>();
        public readonly List<TypeValuePair> Args = new List<TypeValuePair>();
        public object Id, Instance;
        public Type Concrete;
        public From Kind;
        public bool Cached, NonLazy, Many, IncludeInactive = true;
        public Object Prefab;
        public GameObject On;
        public Transform Parent;
        public string Group;
        public int InitialSize;
        public Func<List<TypeValuePair>, object> Method;
        public Action<object> OnMade;
        private readonly Dictionary<Type, List<object>> cache = new Dictionary<Type, List<object>>();
        private readonly HashSet<Type> building = new HashSet<Type>();

        public BindInfo(DiContainer container) { Container = container; }

        private Type ConcreteFor(Type contract) => Concrete == null ? contract
            : Concrete.IsGenericTypeDefinition && contract.IsGenericType ? Concrete.MakeGenericType(contract.GetGenericArguments()) : Concrete;

        /// <summary>The objects this binding gives for the contract: made by the container that holds the binding.</summary>
        internal List<object> Get(Type contract, Need need, List<TypeValuePair> extraArgs)
        {
            if (Kind == From.Instance)
            {
                Container.LazyInject(Instance); // as Zenject: an instance queued for injection is injected when first handed out
                return new List<object> { Instance };
            }
            var concrete = ConcreteFor(contract);
            if (Cached && cache.TryGetValue(concrete, out var hit)) return hit;
            if (!building.Add(concrete)) throw new ZenjectException($"Found circular dependency when creating '{concrete}', for {need}");
            try
            {
                var args = new List<TypeValuePair>(Args);
                if (extraArgs != null) args.AddRange(extraArgs);
                List<object> made;
                switch (Kind)
                {
                    case From.New:
                        var o = Container.Construct(concrete, args);
                        made = new List<object> { o };
                        if (Cached) cache[concrete] = made; // before its members, so that a cycle through members finds it
                        Container.InjectMembers(o, args);
                        DiContainer.CheckUnused(args, concrete);
                        OnMade?.Invoke(o);
                        return made;
                    case From.Hierarchy:
                        made = Container.HierarchyRoots().SelectMany(r => r.GetComponentsInChildren(concrete, IncludeInactive))
                            .Where(c => !c.gameObject.isPlaceholder).Take(Many ? int.MaxValue : 1).Cast<object>().ToList();
                        if (made.Count == 0 && !Many && !need.Optional)
                            throw new ZenjectException($"Could not find a component of type '{concrete}' in the hierarchy, for {need}");
                        break;
                    case From.ComponentsOn:
                        made = On.GetComponents(concrete).Cast<object>().ToList();
                        break;
                    case From.Prefab:
                        var parent = Parent != null ? Parent : Group != null ? Container.TransformGroup(Group) : null;
                        made = new List<object>();
                        // as Zenject: a single instance is known before the clone is injected, so a cycle through [Inject] methods finds it
                        Container.PrefabFor(concrete, Prefab, parent, null, null, args, c => { made.Add(c); if (Cached) cache[concrete] = made; });
                        break;
                    default:
                        made = new List<object> { Method(args) };
                        break;
                }
                if (Cached) cache[concrete] = made;
                return made;
            }
            finally { building.Remove(concrete); }
        }

        internal static TypeValuePair Pair(object arg) =>
            new TypeValuePair(arg?.GetType() ?? throw new ZenjectException("A null argument has no type to match"), arg);
    }

    /// <summary>What Bind, BindInterfacesTo and BindInterfacesAndSelfTo return.</summary>
    public class ConcreteIdBinder
    {
        private readonly BindInfo info;
        internal ConcreteIdBinder(BindInfo info) { this.info = info; }

        private ConcreteIdBinder Set(Action<BindInfo> change) { change(info); return this; }

        /// <summary>
        /// To accepts any type with no check against the contracts, whereas Zenject rejects a
        /// concrete type that does not derive from them.
        /// </summary>
        public ConcreteIdBinder To<TConcrete>() => Set(b => b.Concrete = typeof(TConcrete));
        public ConcreteIdBinder WithId(object identifier) => Set(b => b.Id = identifier);
        public ConcreteIdBinder FromNew() => Set(b => b.Kind = From.New);
        public ConcreteIdBinder FromInstance(object instance) => Set(b => { b.Kind = From.Instance; b.Instance = instance; });
        public ConcreteIdBinder FromComponentInHierarchy(bool includeInactive = true) => Set(b => { b.Kind = From.Hierarchy; b.IncludeInactive = includeInactive; });
        public ConcreteIdBinder FromComponentsInHierarchy(bool includeInactive = true) => Set(b => { b.Kind = From.Hierarchy; b.Many = true; b.IncludeInactive = includeInactive; });
        public ConcreteIdBinder FromComponentsOn(GameObject gameObject) => Set(b => { b.Kind = From.ComponentsOn; b.On = gameObject; b.Many = true; });
        public ConcreteIdBinder FromComponentInNewPrefab(Object prefab) => Set(b => { b.Kind = From.Prefab; b.Prefab = prefab; });
        public ConcreteIdBinder UnderTransform(Transform parent) => Set(b => b.Parent = parent);
        /// <summary>
        /// AsSingle does the same as AsCached here: the cache is per binding, so two AsSingle
        /// bindings to one concrete type make two objects, whereas Zenject makes at most one
        /// instance of that type across the container.
        /// </summary>
        public ConcreteIdBinder AsSingle() => Set(b => b.Cached = true);
        public ConcreteIdBinder AsCached() => Set(b => b.Cached = true);
        public ConcreteIdBinder NonLazy() => Set(b => b.NonLazy = true);
        public ConcreteIdBinder WithArguments(params object[] args) => Set(b => b.Args.AddRange(args.Select(BindInfo.Pair)));
    }

    /// <summary>
    /// What BindFactory and BindIFactory return. The factory is one per binding; From... says how it makes each object
    /// (new, a new prefab, or a pool's Spawn).
    /// </summary>
    public class FactoryBinder
    {
        private static readonly Type[] monoPools =
        {
            null, typeof(MonoPoolableMemoryPool<,>), typeof(MonoPoolableMemoryPool<,,>), typeof(MonoPoolableMemoryPool<,,,>), typeof(MonoPoolableMemoryPool<,,,,>)
        };
        private readonly BindInfo factory, product;
        private readonly Type[] paramTypes;

        private FactoryBinder(BindInfo factory, BindInfo product, Type[] paramTypes) { this.factory = factory; this.product = product; this.paramTypes = paramTypes; }

        internal static FactoryBinder Make(DiContainer container, Type contract, Type factoryType, Type productType, params Type[] paramTypes)
        {
            var f = container.AddBinding(new[] { contract }, factoryType);
            f.Cached = true;
            var p = new BindInfo(container) { Concrete = productType };
            f.OnMade = o => ((IPlaceholderFactory)o).Creator =
                args => p.Get(productType, new Need(productType, null, false, o.GetType(), "Create"), args)[0];
            return new FactoryBinder(f, p, paramTypes);
        }

        private FactoryBinder Set(Action change) { change(); return this; }

        public FactoryBinder WithId(object identifier) => Set(() => factory.Id = identifier);
        public FactoryBinder FromComponentInNewPrefab(Object prefab) => Set(() => { product.Kind = From.Prefab; product.Prefab = prefab; });
        public FactoryBinder UnderTransformGroup(string transformGroupName) => Set(() => product.Group = transformGroupName);
        public FactoryBinder AsSingle() => this;
        public FactoryBinder AsTransient() => this;

        /// <summary>The objects are made by an instance of TSubFactory (made by the container, one per binding).</summary>
        public FactoryBinder FromFactory<TSubFactory>() where TSubFactory : IFactory => Set(() => { factory.Concrete = typeof(TSubFactory); factory.OnMade = null; });

        /// <summary>The objects come from a MonoPoolableMemoryPool (made at start, NonLazy) that Create spawns from, the pool given last.</summary>
        public FactoryBinder FromMonoPoolableMemoryPool(Action<MemoryPoolBinder> poolBindGenerator)
        {
            var poolType = monoPools[paramTypes.Length + 1].MakeGenericType(paramTypes.Append(typeof(IMemoryPool)).Append(product.Concrete).ToArray());
            var pool = factory.Container.AddBinding(new[] { poolType }, poolType);
            pool.Id = new object();
            pool.NonLazy = true;
            poolBindGenerator(new MemoryPoolBinder(pool, product.Concrete));
            product.Kind = From.Method;
            product.Method = args =>
            {
                var p = (IPoolSpawner)pool.Get(poolType, new Need(poolType, pool.Id, false, factory.Concrete, null), null)[0];
                return p.Spawn(args.Select(a => a.Value).Append(p).ToArray());
            };
            return this;
        }
    }

    /// <summary>What BindMemoryPool returns (and what a factory's pool is set up with): the pool is one per binding.</summary>
    public class MemoryPoolBinder
    {
        private readonly BindInfo pool, item;

        internal MemoryPoolBinder(BindInfo pool, Type itemType)
        {
            this.pool = pool;
            pool.Cached = true;
            item = new BindInfo(pool.Container) { Concrete = itemType };
            pool.OnMade = o => ((IPoolSpawner)o).Setup(() => item.Get(itemType, new Need(itemType, null, false, o.GetType(), null), null)[0], pool.InitialSize);
        }

        private MemoryPoolBinder Set(Action change) { change(); return this; }

        public MemoryPoolBinder WithInitialSize(int size) => Set(() => pool.InitialSize = size);
        public MemoryPoolBinder FromComponentInNewPrefab(Object prefab) => Set(() => { item.Kind = From.Prefab; item.Prefab = prefab; });
        public MemoryPoolBinder UnderTransformGroup(string transformGroupName) => Set(() => item.Group = transformGroupName);
        public MemoryPoolBinder AsCached() => this;
        public MemoryPoolBinder AsTransient() => this;
    }
}
