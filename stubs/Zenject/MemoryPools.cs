// Stand-in for Zenject (Extenject): memory pools — Spawn takes an inactive item or makes one (as the BindMemoryPool or
// FromMonoPoolableMemoryPool binding says), Despawn puts it back; the Mono pools activate and deactivate the item's object,
// the Poolable ones call IPoolable.OnSpawned / OnDespawned.
using System;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Zenject
{
    internal interface IPoolSpawner
    {
        void Setup(Func<object> create, int initialSize);
        object Spawn(object[] args);
    }

    public abstract class MemoryPoolBase<TContract> : IMemoryPool, IPoolSpawner
    {
        private readonly Stack<TContract> inactive = new Stack<TContract>();
        private Func<object> create;
        private int active;

        public IEnumerable<TContract> InactiveItems => inactive;
        public int NumActive => active;
        public int NumInactive => inactive.Count;
        public int NumTotal => active + inactive.Count;
        public Type ItemType => typeof(TContract);

        /// <summary>
        /// The create function and the initial size arrive through this internal Setup, whereas
        /// Zenject injects a factory and MemoryPoolSettings (initial size, maximum size, expand
        /// method). Here there is no maximum size, and the pool always grows by one item when Spawn
        /// finds the stack empty.
        /// </summary>
        void IPoolSpawner.Setup(Func<object> make, int initialSize) { create = make; Resize(initialSize); }
        object IPoolSpawner.Spawn(object[] args) => SpawnWith(args);
        internal virtual TContract SpawnWith(object[] args) => throw new NotSupportedException();

        private TContract Alloc()
        {
            if (create == null) throw new ZenjectException($"The pool '{GetType()}' was not made by a memory pool binding");
            var item = (TContract)create();
            OnCreated(item);
            return item;
        }

        protected TContract GetInternal()
        {
            var item = inactive.Count > 0 ? inactive.Pop() : Alloc();
            active++;
            OnSpawned(item);
            return item;
        }

        /// <summary>
        /// With no maximum size in this stub, every despawned item stays on the inactive stack
        /// instead of some being destroyed.
        /// </summary>
        public virtual void Despawn(TContract item)
        {
            if (inactive.Contains(item)) throw new ZenjectException($"Tried to return an item to pool {GetType()} twice");
            active--;
            inactive.Push(item);
            OnDespawned(item);
        }

        void IMemoryPool.Despawn(object item) => Despawn((TContract)item);

        /// <summary>
        /// A negative size is not checked here, unlike Zenject, which asserts that the size is not
        /// negative. Given -1, the first loop pops until the stack is empty, and then Pop throws
        /// InvalidOperationException.
        /// </summary>
        public void Resize(int desiredPoolSize)
        {
            while (inactive.Count > desiredPoolSize) OnDestroyed(inactive.Pop());
            while (inactive.Count < desiredPoolSize) inactive.Push(Alloc());
        }

        public void Clear() => Resize(0);

        protected virtual void OnCreated(TContract item) { }
        protected virtual void OnDestroyed(TContract item) { }
        protected virtual void OnSpawned(TContract item) { }
        protected virtual void OnDespawned(TContract item) { }
    }

    public class MemoryPool<TValue> : MemoryPoolBase<TValue>
    {
        public TValue Spawn() { var item = GetInternal(); Reinitialize(item); return item; }
        protected virtual void Reinitialize(TValue item) { }
        internal override TValue SpawnWith(object[] a) => Spawn();
    }

    public class MemoryPool<TParam1, TValue> : MemoryPoolBase<TValue>
    {
        public TValue Spawn(TParam1 param) { var item = GetInternal(); Reinitialize(param, item); return item; }
        protected virtual void Reinitialize(TParam1 p1, TValue item) { }
        internal override TValue SpawnWith(object[] a) => Spawn((TParam1)a[0]);
    }

    public class MemoryPool<TParam1, TParam2, TValue> : MemoryPoolBase<TValue>
    {
        public TValue Spawn(TParam1 param1, TParam2 param2) { var item = GetInternal(); Reinitialize(param1, param2, item); return item; }
        protected virtual void Reinitialize(TParam1 p1, TParam2 p2, TValue item) { }
        internal override TValue SpawnWith(object[] a) => Spawn((TParam1)a[0], (TParam2)a[1]);
    }

    public class MemoryPool<TParam1, TParam2, TParam3, TValue> : MemoryPoolBase<TValue>
    {
        public TValue Spawn(TParam1 param1, TParam2 param2, TParam3 param3) { var item = GetInternal(); Reinitialize(param1, param2, param3, item); return item; }
        protected virtual void Reinitialize(TParam1 p1, TParam2 p2, TParam3 p3, TValue item) { }
        internal override TValue SpawnWith(object[] a) => Spawn((TParam1)a[0], (TParam2)a[1], (TParam3)a[2]);
    }

    public class MemoryPool<TParam1, TParam2, TParam3, TParam4, TValue> : MemoryPoolBase<TValue>
    {
        public TValue Spawn(TParam1 param1, TParam2 param2, TParam3 param3, TParam4 param4) { var item = GetInternal(); Reinitialize(param1, param2, param3, param4, item); return item; }
        protected virtual void Reinitialize(TParam1 p1, TParam2 p2, TParam3 p3, TParam4 p4, TValue item) { }
        internal override TValue SpawnWith(object[] a) => Spawn((TParam1)a[0], (TParam2)a[1], (TParam3)a[2], (TParam4)a[3]);
    }

    /// <summary>What the Mono pools do with an item's GameObject.</summary>
    internal static class MonoItem
    {
        public static Transform Created(Component item) { item.gameObject.SetActive(false); return item.transform.parent; }
        public static void Destroyed(Component item) => Object.Destroy(item.gameObject);
        public static void Despawned(Component item, Transform originalParent)
        {
            item.gameObject.SetActive(false);
            if (item.transform.parent != originalParent) item.transform.SetParent(originalParent, false);
        }
    }

    public class MonoMemoryPool<TParam1, TValue> : MemoryPool<TParam1, TValue> where TValue : Component
    {
        private Transform originalParent;
        protected override void OnCreated(TValue item) => originalParent = MonoItem.Created(item);
        protected override void OnDestroyed(TValue item) => MonoItem.Destroyed(item);
        protected override void OnSpawned(TValue item) => item.gameObject.SetActive(true);
        protected override void OnDespawned(TValue item) => MonoItem.Despawned(item, originalParent);
    }

    public class MonoPoolableMemoryPool<TValue> : MemoryPool<TValue> where TValue : Component, IPoolable
    {
        private Transform originalParent;
        protected override void OnCreated(TValue item) => originalParent = MonoItem.Created(item);
        protected override void OnDestroyed(TValue item) => MonoItem.Destroyed(item);
        protected override void OnDespawned(TValue item) { item.OnDespawned(); MonoItem.Despawned(item, originalParent); }
        protected override void Reinitialize(TValue item) { item.gameObject.SetActive(true); item.OnSpawned(); }
    }

    public class MonoPoolableMemoryPool<TParam1, TValue> : MemoryPool<TParam1, TValue> where TValue : Component, IPoolable<TParam1>
    {
        private Transform originalParent;
        protected override void OnCreated(TValue item) => originalParent = MonoItem.Created(item);
        protected override void OnDestroyed(TValue item) => MonoItem.Destroyed(item);
        protected override void OnDespawned(TValue item) { item.OnDespawned(); MonoItem.Despawned(item, originalParent); }
        protected override void Reinitialize(TParam1 p1, TValue item) { item.gameObject.SetActive(true); item.OnSpawned(p1); }
    }

    public class MonoPoolableMemoryPool<TParam1, TParam2, TValue> : MemoryPool<TParam1, TParam2, TValue> where TValue : Component, IPoolable<TParam1, TParam2>
    {
        private Transform originalParent;
        protected override void OnCreated(TValue item) => originalParent = MonoItem.Created(item);
        protected override void OnDestroyed(TValue item) => MonoItem.Destroyed(item);
        protected override void OnDespawned(TValue item) { item.OnDespawned(); MonoItem.Despawned(item, originalParent); }
        protected override void Reinitialize(TParam1 p1, TParam2 p2, TValue item) { item.gameObject.SetActive(true); item.OnSpawned(p1, p2); }
    }

    public class MonoPoolableMemoryPool<TParam1, TParam2, TParam3, TValue> : MemoryPool<TParam1, TParam2, TParam3, TValue> where TValue : Component, IPoolable<TParam1, TParam2, TParam3>
    {
        private Transform originalParent;
        protected override void OnCreated(TValue item) => originalParent = MonoItem.Created(item);
        protected override void OnDestroyed(TValue item) => MonoItem.Destroyed(item);
        protected override void OnDespawned(TValue item) { item.OnDespawned(); MonoItem.Despawned(item, originalParent); }
        protected override void Reinitialize(TParam1 p1, TParam2 p2, TParam3 p3, TValue item) { item.gameObject.SetActive(true); item.OnSpawned(p1, p2, p3); }
    }

    public class MonoPoolableMemoryPool<TParam1, TParam2, TParam3, TParam4, TValue> : MemoryPool<TParam1, TParam2, TParam3, TParam4, TValue>
        where TValue : Component, IPoolable<TParam1, TParam2, TParam3, TParam4>
    {
        private Transform originalParent;
        protected override void OnCreated(TValue item) => originalParent = MonoItem.Created(item);
        protected override void OnDestroyed(TValue item) => MonoItem.Destroyed(item);
        protected override void OnDespawned(TValue item) { item.OnDespawned(); MonoItem.Despawned(item, originalParent); }
        protected override void Reinitialize(TParam1 p1, TParam2 p2, TParam3 p3, TParam4 p4, TValue item) { item.gameObject.SetActive(true); item.OnSpawned(p1, p2, p3, p4); }
    }
}
