/*
 * Base for pooled projectiles. OnSpawned places the instance and remembers its pool, and
 * subclasses set the direction and behaviour. Dispose tears down their subscriptions, returns the
 * instance to that pool and announces this through OnDispose. OnDestroy marks the object as
 * destroyed, so a later Dispose does not try to despawn it.
 */
using UnityEngine;
using Zenject;
using UniRx;

namespace Projectiles
{
    public abstract class Projectile : MonoBehaviour, IPoolable<Vector2, IMemoryPool>, System.IDisposable
    {
        public class Pool : MonoMemoryPool<Vector2, Projectile> { }
        public class Factory : Factories.ObservableFactory<Vector2, Projectile> { }

        public Subject<DamageData> OnPreHit = new();
        public Subject<DamageResponseData> OnHit = new();
        public Subject<Unit> OnDispose = new();

        public float DamageAdditive { get; set; }
        public int CritChanceAdditive { get; set; }
        public int PenetrationCount { get; set; }

        /// <summary>
        /// Holds subscriptions owned by subclasses; Dispose clears them so a reused instance starts
        /// fresh.
        /// </summary>
        protected CompositeDisposable disposable = new();

        [field: SerializeField]
        public SpriteRenderer Gfx { get; private set; }

        private IMemoryPool pool;
        private bool destroyed;

        public virtual void OnDespawned() { }

        public virtual void OnSpawned(Vector2 worldPosition, IMemoryPool pool)
        {
            transform.position = worldPosition;
            this.pool = pool;
        }

        public abstract void SetDirection(Vector3 direction, float lifeTime, GameObject owner);

        public virtual void Dispose()
        {
            // Clear disposes the current subscriptions but leaves the container usable, unlike the
            // Dispose call in OnDestroy.
            disposable?.Clear();

            if (!destroyed)
            {
                pool?.Despawn(this);
            }

            // Dropping the pool means a second Dispose call cannot despawn the same instance
            // again.
            pool = null;
            OnDispose.OnNext(Unit.Default);
        }

        void OnDestroy()
        {
            disposable?.Dispose();
            destroyed = true;
        }

        public virtual void SetSpeed(float speed) { }
    }
}
