/*
 * Adds two optional timers to Zenject's MonoPoolableMemoryPool, for zero to four spawn parameters.
 * A subclass turns a timer on by overriding LifeTime or DespawnTime. With LifeTime above zero,
 * each spawned item is despawned that many seconds after spawning. With DespawnTime above zero, a
 * Despawn call on an active item returns it to the pool only after that many seconds. Disposables
 * holds each item's pending timer. Despawn and DespawnItem dispose and remove that entry before
 * anything else.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UniRx;
using UnityEngine;
using UnityEngine.AI;
using Zenject;

namespace Custom
{
    public abstract class MyMonoPool<TValue> : MonoPoolableMemoryPool<TValue> where TValue : MonoBehaviour, IPoolable
    {
        /// <summary>
        /// Dictionary.Add throws on a duplicate key, so every path removes an item's entry before
        /// adding a new timer for it.
        /// </summary>
        public Dictionary<TValue, IDisposable> Disposables = new Dictionary<TValue, IDisposable>();

        /// <summary>
        /// This is zero unless a subclass overrides it, and at zero or below no lifetime timer
        /// starts.
        /// </summary>
        public virtual float LifeTime { get; }
        /// <summary>
        /// This is zero unless overridden, which makes Despawn return items to the pool at once.
        /// </summary>
        public virtual float DespawnTime { get; }

        protected override void OnSpawned(TValue item)
        {
            base.OnSpawned(item);
            // The timer starts after base.OnSpawned, so the item's own OnSpawned has already run.
            if (LifeTime > 0)
            {
                // The timer fires once. Its subscription is stored so that an earlier manual
                // Despawn can cancel it.
                Disposables.Add(item, Observable.Timer(TimeSpan.FromSeconds(LifeTime)).First().Subscribe(_ =>
                {
                    DestroyItem(item);
                }));
            }
        }

        public override void Despawn(TValue item)
        {
            // Cancelling first means a manual Despawn stops the lifetime timer. A second Despawn
            // during a delay restarts the delay instead of adding a duplicate key.
            if (Disposables.ContainsKey(item))
            {
                Disposables[item].Dispose();
                Disposables.Remove(item);
            }
            // The delay applies only to an item whose component is enabled and whose GameObject is
            // active. Any other item, such as one whose object was already deactivated, is
            // returned at once.
            if (DespawnTime > 0 && item.isActiveAndEnabled && item.gameObject.activeInHierarchy)
            {
                Disposables.Add(item, Observable.Timer(TimeSpan.FromSeconds(DespawnTime)).First().Subscribe(_ =>
                {
                    DespawnItem(item);
                }));
            }
            else if (!InactiveItems.Contains(item))
            {
                // Skipped for an item already in the pool, so calling Despawn twice does not
                // return it twice.
                base.Despawn(item);
            }
        }

        /// <summary>
        /// Called when the lifetime timer fires. It goes through Despawn so DespawnTime still
        /// applies. It does nothing if the item is already pooled or its Unity object has been
        /// destroyed.
        /// </summary>
        private void DestroyItem(TValue item)
        {
            if (!InactiveItems.Contains(item) && item != null)
            {
                Despawn(item);
            }
        }
        /// <summary>
        /// Called when the DespawnTime timer fires. It removes its own entry and then calls the
        /// base Despawn directly, so the delay is not applied a second time.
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

    /// <summary>
    /// Same timers for one spawn parameter.
    /// </summary>
    public abstract class MyMonoPool<TParam1, TValue> : MonoPoolableMemoryPool<TParam1, TValue> where TValue : MonoBehaviour, IPoolable<TParam1>
    {
        public Dictionary<TValue, IDisposable> Disposables = new Dictionary<TValue, IDisposable>();

        public virtual float LifeTime { get; }
        public virtual float DespawnTime { get; }

        protected override void OnSpawned(TValue item)
        {
            base.OnSpawned(item);
            if (LifeTime > 0)
            {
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
            if (DespawnTime > 0 && item.isActiveAndEnabled && item.gameObject.activeInHierarchy)
            {
                // The entry removed just above makes this Add safe, even when Despawn is called
                // again during a delay.
                Disposables.Add(item, Observable.Timer(TimeSpan.FromSeconds(DespawnTime)).First().Subscribe(_ =>
                {
                    DespawnItem(item);
                }));
            }
            else if (!InactiveItems.Contains(item))
            {
                base.Despawn(item);
            }
        }

        private void DestroyItem(TValue item)
        {
            if (!InactiveItems.Contains(item) && item != null)
            {
                Despawn(item);
            }
        }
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

    /// <summary>
    /// Same timers for two spawn parameters. HitParticles.Pool and HitParticlesSkull.Pool derive
    /// from this one.
    /// </summary>
    public abstract class MyMonoPool<TParam1, TParam2, TValue> : MonoPoolableMemoryPool<TParam1, TParam2, TValue> where TValue : MonoBehaviour, IPoolable<TParam1, TParam2>
    {
        public Dictionary<TValue, IDisposable> Disposables = new Dictionary<TValue, IDisposable>();

        /// <summary>
        /// Overridden to 2 by both hit-effect pools, so each effect is despawned two seconds after
        /// it spawns.
        /// </summary>
        public virtual float LifeTime { get; }
        public virtual float DespawnTime { get; }

        protected override void OnSpawned(TValue item)
        {
            base.OnSpawned(item);
            if (LifeTime > 0)
            {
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
            if (DespawnTime > 0 && item.isActiveAndEnabled && item.gameObject.activeInHierarchy)
            {
                Disposables.Add(item, Observable.Timer(TimeSpan.FromSeconds(DespawnTime)).First().Subscribe(_ =>
                {
                    DespawnItem(item);
                }));
            }
            else if(item != null && !InactiveItems.Contains(item))
            {
                // In this variant the immediate branch also skips an item whose Unity object has
                // been destroyed.
                base.Despawn(item);
            }
        }

        private void DestroyItem(TValue item)
        {
            if (!InactiveItems.Contains(item) && item != null)
            {
                Despawn(item);
            }
        }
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

    /// <summary>
    /// Same timers for three spawn parameters.
    /// </summary>
    public abstract class MyMonoPool<TParam1, TParam2, TParam3, TValue> : MonoPoolableMemoryPool<TParam1, TParam2, TParam3, TValue> where TValue : MonoBehaviour, IPoolable<TParam1, TParam2, TParam3>
    {
        public Dictionary<TValue, IDisposable> Disposables = new Dictionary<TValue, IDisposable>();

        public virtual float LifeTime { get; }
        public virtual float DespawnTime { get; }

        protected override void OnSpawned(TValue item)
        {
            base.OnSpawned(item);
            if (LifeTime > 0)
            {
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
            if (DespawnTime > 0 && item.isActiveAndEnabled && item.gameObject.activeInHierarchy)
            {
                Disposables.Add(item, Observable.Timer(TimeSpan.FromSeconds(DespawnTime)).First().Subscribe(_ =>
                {
                    DespawnItem(item);
                }));
            }
            else if (!InactiveItems.Contains(item))
            {
                base.Despawn(item);
            }
        }

        private void DestroyItem(TValue item)
        {
            if (!InactiveItems.Contains(item) && item != null)
            {
                Despawn(item);
            }
        }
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
    /// <summary>
    /// Same timers for four spawn parameters.
    /// </summary>
    public abstract class MyMonoPool<TParam1, TParam2, TParam3, TParam4, TValue> : MonoPoolableMemoryPool<TParam1, TParam2, TParam3, TParam4, TValue> where TValue : MonoBehaviour, IPoolable<TParam1, TParam2, TParam3, TParam4>
    {
        public Dictionary<TValue, IDisposable> Disposables = new Dictionary<TValue, IDisposable>();

        public virtual float LifeTime { get; }
        public virtual float DespawnTime { get; }

        protected override void OnSpawned(TValue item)
        {
            base.OnSpawned(item);
            if (LifeTime > 0)
            {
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
            if (DespawnTime > 0 && item.isActiveAndEnabled && item.gameObject.activeInHierarchy)
            {
                Disposables.Add(item, Observable.Timer(TimeSpan.FromSeconds(DespawnTime)).First().Subscribe(_ =>
                {
                    DespawnItem(item);
                }));
            }
            else if (!InactiveItems.Contains(item))
            {
                base.Despawn(item);
            }
        }

        private void DestroyItem(TValue item)
        {
            if (!InactiveItems.Contains(item) && item != null)
            {
                Despawn(item);
            }
        }
        private void DespawnItem(TValue item)
        {
            if (Disposables.ContainsKey(item))
            {
                Disposables[item].Dispose();
                Disposables.Remove(item);
            }
            // As in every variant, the base Despawn runs only for an item that is neither pooled
            // nor destroyed.
            if (!InactiveItems.Contains(item) && item != null)
            {
                base.Despawn(item);
            }
        }
    }
}
