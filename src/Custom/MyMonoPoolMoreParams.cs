/*
 * Pools MonoBehaviour items for Zenject, with optional timed returns. A subclass's Spawn calls
 * SpawnItem, which takes an item, activates it and hands it the parameters. OnSpawned may start a
 * LifeTime timer that later sends the item through Despawn. Despawn cancels any pending timer and
 * either returns the item at once or, while the item is active and DespawnTime is positive,
 * schedules DespawnItem to return it later.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UniRx;
using UnityEngine;
using Zenject;
using Object = UnityEngine.Object;

namespace Custom
{
    /// <summary>The MyMonoPool forms with 5 and 6 spawn parameters. Zenject's MonoPoolableMemoryPool stops at 4, so this
    /// base does its part itself: the item's object is inactive in the pool, activated and given its parameters on Spawn,
    /// deactivated and put back under its first parent on Despawn.</summary>
    public abstract class MyMonoPoolBase<TValue> : MemoryPoolBase<TValue> where TValue : MonoBehaviour
    {
        /// <summary>
        /// Holds one pending timer per item: its lifetime or its delayed return. Add throws on a
        /// second entry for the same item, so Despawn and DespawnItem dispose and remove any
        /// existing entry first.
        /// </summary>
        public Dictionary<TValue, IDisposable> Disposables = new Dictionary<TValue, IDisposable>();

        /// <summary>
        /// Both default to zero, which turns off the lifetime timer and the delayed return;
        /// subclasses override them, in seconds.
        /// </summary>
        public virtual float LifeTime { get; }
        public virtual float DespawnTime { get; }

        /// <summary>
        /// Overwritten by each created item, so it holds the parent of the latest one; every
        /// despawned item is moved back under it.
        /// </summary>
        private Transform originalParent;

        protected TValue SpawnItem(Action<TValue> onSpawned)
        {
            // The item is activated before onSpawned runs, so its parameters reach an active
            // object.
            var item = GetInternal();
            item.gameObject.SetActive(true);
            onSpawned(item);
            return item;
        }

        protected abstract void OnItemDespawned(TValue item);

        protected override void OnCreated(TValue item)
        {
            // New items wait in the pool inactive.
            item.gameObject.SetActive(false);
            originalParent = item.transform.parent;
        }

        protected override void OnDestroyed(TValue item) => Object.Destroy(item.gameObject);

        protected override void OnDespawned(TValue item)
        {
            // The item's own OnDespawned runs while it is still active. It is then hidden and
            // reparented with worldPositionStays false, which keeps its local transform values.
            OnItemDespawned(item);
            item.gameObject.SetActive(false);
            if (item.transform.parent != originalParent)
            {
                item.transform.SetParent(originalParent, false);
            }
        }

        protected override void OnSpawned(TValue item)
        {
            base.OnSpawned(item);
            if (LifeTime > 0)
            {
                // With LifeTime 2, an item is despawned two seconds after spawning, unless an
                // earlier Despawn disposes this timer.
                Disposables.Add(item, Observable.Timer(TimeSpan.FromSeconds(LifeTime)).First().Subscribe(_ =>
                {
                    DestroyItem(item);
                }));
            }
        }

        public override void Despawn(TValue item)
        {
            if (Disposables.ContainsKey(item))
            {
                Disposables[item].Dispose();
                Disposables.Remove(item);
            }
            // With DespawnTime 0.5, an active item stays active and in use for half a second, then
            // DespawnItem returns it. Otherwise it returns at once, unless it is destroyed or
            // already inactive in the pool.
            if (DespawnTime > 0 && item.isActiveAndEnabled && item.gameObject.activeInHierarchy)
            {
                Disposables.Add(item, Observable.Timer(TimeSpan.FromSeconds(DespawnTime)).First().Subscribe(_ =>
                {
                    DespawnItem(item);
                }));
            }
            else if (item != null && !InactiveItems.Contains(item))
            {
                base.Despawn(item);
            }
        }

        /// <summary>
        /// Called by the lifetime timer; it goes through Despawn, so a positive DespawnTime still
        /// delays the return.
        /// </summary>
        private void DestroyItem(TValue item)
        {
            if (!InactiveItems.Contains(item) && item != null)
            {
                Despawn(item);
            }
        }

        /// <summary>
        /// Drops the finished timer's entry, then returns the item directly, without the
        /// DespawnTime check.
        /// </summary>
        private void DespawnItem(TValue item)
        {
            if (Disposables.ContainsKey(item))
            {
                Disposables[item].Dispose();
                Disposables.Remove(item);
            }
            if (!InactiveItems.Contains(item) && item != null)
            {
                base.Despawn(item);
            }
        }
    }

    public abstract class MyMonoPool<TParam1, TParam2, TParam3, TParam4, TParam5, TValue> : MyMonoPoolBase<TValue>
        where TValue : MonoBehaviour, IPoolable<TParam1, TParam2, TParam3, TParam4, TParam5>
    {
        public TValue Spawn(TParam1 param1, TParam2 param2, TParam3 param3, TParam4 param4, TParam5 param5) =>
            SpawnItem(item => item.OnSpawned(param1, param2, param3, param4, param5));

        protected override void OnItemDespawned(TValue item) => item.OnDespawned();
    }

    public abstract class MyMonoPool<TParam1, TParam2, TParam3, TParam4, TParam5, TParam6, TValue> : MyMonoPoolBase<TValue>
        where TValue : MonoBehaviour, IPoolable<TParam1, TParam2, TParam3, TParam4, TParam5, TParam6>
    {
        public TValue Spawn(TParam1 param1, TParam2 param2, TParam3 param3, TParam4 param4, TParam5 param5, TParam6 param6) =>
            SpawnItem(item => item.OnSpawned(param1, param2, param3, param4, param5, param6));

        protected override void OnItemDespawned(TValue item) => item.OnDespawned();
    }
}
