/*
 * A pooled, undirected particle effect with a five-second pool lifetime; spawning places and plays
 * it, and despawning stops it.
 */
using Custom;
using UnityEngine;
using Zenject;

namespace Actors.Enemies.Bosses
{
    public class BearFXRadial : MonoBehaviour, IPoolable<Vector3, Transform>
    {
        [SerializeField] private ParticleSystem particles;

        private const float LifeTime = 5;

        public class Pool : MyMonoPool<Vector3, Transform, BearFXRadial>
        {
            public override float LifeTime => BearFXRadial.LifeTime;
        }
        
        public void OnDespawned()
        {
            particles.Stop(true);
        }

        public void OnSpawned(Vector3 position, Transform parent)
        {
            // It is parented without keeping its world position and then moved, so it lands
            // exactly on the given point.
            transform.SetParent(parent, false);
            transform.position = position;
            particles.Play(true);
        }
    }
}
