/*
 * A pooled hit particle effect. On spawn it is parented and placed at the given 2D position, and
 * its Pool despawns it LifeTime seconds later.
 */
using UnityEngine;
using UnityEngine.Playables;
using Zenject;

namespace Custom
{
    public class HitParticles : MonoBehaviour, IPoolable<Vector2, Transform>
    {
        /// <summary>
        /// This is two seconds, read by Pool.LifeTime, which starts a timer on each spawn.
        /// </summary>
        public const float LifeTime = 2f;
        [field: SerializeField]
        public ParticleSystem Particles { get; private set; }

        public void OnSpawned(Vector2 position, Transform parent)
        {
            transform.parent = parent;
            // The parent is set before the world position, so the effect lands exactly at position
            // whatever the parent's transform is.
            transform.position = position;
        }

        public void OnDespawned()
        {
        }

        public class Pool : MyMonoPool<Vector2, Transform, HitParticles>
        {
            public override float LifeTime => HitParticles.LifeTime;
        }
    }
}
