/*
 * Pooled, colour-tinted particle burst: when spawned it reparents, moves, tints and plays, and it
 * stops when despawned. Its pool reports the one-second LifeTime constant.
 */
using Custom;
using UnityEngine;
using Zenject;

namespace Effects
{
    public class EffectParticle : MonoBehaviour, IPoolable<Vector3, Transform, Color>
    {
        [SerializeField] private ParticleSystem particles;
        [SerializeField] private Renderer renderer;

        public const float LifeTime = 1f;

        public void OnDespawned()
        {
            particles.Stop();
        }

        public void OnSpawned(Vector3 position, Transform parent, Color color)
        {
            transform.parent = parent;
            transform.position = position;
            // Reading Renderer.material makes a per-renderer copy, so this tint does not change
            // other objects that share the material.
            renderer.material.color = color;
            particles.Play();
            
        }

        public class Pool : MyMonoPool<Vector3, Transform, Color, EffectParticle>
        {
            public override float LifeTime => EffectParticle.LifeTime;
        }
    }
}
