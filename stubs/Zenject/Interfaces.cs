// Stand-in for Zenject (Extenject): the attributes, the exception, the argument pair and the interfaces that the game's
// classes implement or ask for (IInitializable, ITickable, IFactory<...>, IPoolable<...>, IMemoryPool, IInstantiator).
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Zenject
{
    /// <summary>
    /// Zenject's inject attribute also has a Source property that chooses which containers to
    /// search; this stub has only Id and Optional.
    /// </summary>
    [AttributeUsage(AttributeTargets.Constructor | AttributeTargets.Method | AttributeTargets.Parameter | AttributeTargets.Property | AttributeTargets.Field)]
    public class InjectAttribute : Attribute
    {
        public object Id { get; set; }
        public bool Optional { get; set; }
    }

    /// <summary>
    /// Here the optional attribute derives from InjectAttribute itself, so a reflection lookup for
    /// InjectAttribute also finds it; in Zenject both derive from a shared base class.
    /// </summary>
    [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.Property | AttributeTargets.Field)]
    public class InjectOptionalAttribute : InjectAttribute
    {
        public InjectOptionalAttribute() { Optional = true; }
    }

    public class ZenjectException : Exception
    {
        public ZenjectException(string message, Exception inner = null) : base(message, inner) { }
    }

    /// <summary>An extra argument given with its type, so that a null value can still be matched to a parameter.</summary>
    public class TypeValuePair
    {
        public Type Type;
        public object Value;
        public TypeValuePair(Type type, object value) { Type = type; Value = value; }
    }

    public interface IInitializable { void Initialize(); }
    public interface ITickable { void Tick(); }
    public interface IFixedTickable { void FixedTick(); }
    public interface ILateTickable { void LateTick(); }

    public interface IFactory { }
    public interface IFactory<out TValue> : IFactory { TValue Create(); }
    public interface IFactory<in TParam1, out TValue> : IFactory { TValue Create(TParam1 param); }
    public interface IFactory<in TParam1, in TParam2, out TValue> : IFactory { TValue Create(TParam1 param1, TParam2 param2); }
    public interface IFactory<in TParam1, in TParam2, in TParam3, out TValue> : IFactory { TValue Create(TParam1 param1, TParam2 param2, TParam3 param3); }
    public interface IFactory<in TParam1, in TParam2, in TParam3, in TParam4, out TValue> : IFactory { TValue Create(TParam1 param1, TParam2 param2, TParam3 param3, TParam4 param4); }

    public interface IPoolable { void OnSpawned(); void OnDespawned(); }
    public interface IPoolable<TParam1> { void OnSpawned(TParam1 p1); void OnDespawned(); }
    public interface IPoolable<TParam1, TParam2> { void OnSpawned(TParam1 p1, TParam2 p2); void OnDespawned(); }
    public interface IPoolable<TParam1, TParam2, TParam3> { void OnSpawned(TParam1 p1, TParam2 p2, TParam3 p3); void OnDespawned(); }
    public interface IPoolable<TParam1, TParam2, TParam3, TParam4> { void OnSpawned(TParam1 p1, TParam2 p2, TParam3 p3, TParam4 p4); void OnDespawned(); }
    public interface IPoolable<TParam1, TParam2, TParam3, TParam4, TParam5> { void OnSpawned(TParam1 p1, TParam2 p2, TParam3 p3, TParam4 p4, TParam5 p5); void OnDespawned(); }
    public interface IPoolable<TParam1, TParam2, TParam3, TParam4, TParam5, TParam6> { void OnSpawned(TParam1 p1, TParam2 p2, TParam3 p3, TParam4 p4, TParam5 p5, TParam6 p6); void OnDespawned(); }

    /// <summary>
    /// Zenject's IMemoryPool also has ExpandBy and ShrinkBy; this stub has neither.
    /// </summary>
    public interface IMemoryPool
    {
        int NumTotal { get; }
        int NumActive { get; }
        int NumInactive { get; }
        Type ItemType { get; }
        void Resize(int desiredPoolSize);
        void Clear();
        void Despawn(object obj);
    }

    /// <summary>
    /// Only a part of Zenject's IInstantiator: the component and resource instantiation methods are
    /// not declared here.
    /// </summary>
    public interface IInstantiator
    {
        T Instantiate<T>();
        T Instantiate<T>(IEnumerable<object> extraArgs);
        object Instantiate(Type concreteType);
        object Instantiate(Type concreteType, IEnumerable<object> extraArgs);
        object InstantiateExplicit(Type concreteType, List<TypeValuePair> extraArgs);
        GameObject InstantiatePrefab(UnityEngine.Object prefab);
        GameObject InstantiatePrefab(UnityEngine.Object prefab, Transform parentTransform);
        GameObject InstantiatePrefab(UnityEngine.Object prefab, Vector3 position, Quaternion rotation, Transform parentTransform);
        T InstantiatePrefabForComponent<T>(UnityEngine.Object prefab);
        T InstantiatePrefabForComponent<T>(UnityEngine.Object prefab, IEnumerable<object> extraArgs);
        T InstantiatePrefabForComponent<T>(UnityEngine.Object prefab, Transform parentTransform);
        T InstantiatePrefabForComponent<T>(UnityEngine.Object prefab, Transform parentTransform, IEnumerable<object> extraArgs);
        T InstantiatePrefabForComponent<T>(UnityEngine.Object prefab, Vector3 position, Quaternion rotation, Transform parentTransform);
        T InstantiatePrefabForComponent<T>(UnityEngine.Object prefab, Vector3 position, Quaternion rotation, Transform parentTransform, IEnumerable<object> extraArgs);
    }
}
