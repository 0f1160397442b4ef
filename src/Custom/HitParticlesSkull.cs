/*
 * A pooled skull hit effect, placed like HitParticles and despawned by its Pool two seconds after
 * each spawn.
 */
using UnityEngine;
using UnityEngine.Playables;
using Zenject;

namespace Custom
{
    public class HitParticlesSkull : MonoBehaviour, IPoolable<Vector2, Transform>
    {
        public const float LifeTime = 2f;

        public void OnSpawned(Vector2 position, Transform parent)
        {
            transform.parent = parent;
            // Position is written after the parent, so it stays in world coordinates.
            transform.position = position;
        }

        public void OnDespawned()
        {
        }

        public class Pool : MyMonoPool<Vector2, Transform, HitParticlesSkull>
        {
            public override float LifeTime => HitParticlesSkull.LifeTime;
        }
    }
}
