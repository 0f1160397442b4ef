/*
 * A pooled particle effect aimed along a direction. The nested Pool gives it a five-second
 * lifetime; spawning plays the particles and despawning stops them.
 */
using Custom;
using UnityEngine;
using Zenject;

namespace Actors.Enemies.Bosses
{
    public class BearFXDirected : MonoBehaviour, IPoolable<Vector3, Vector3, Transform>
    {
        [SerializeField] private ParticleSystem particles;

        private const float LifeTime = 5;

        public class Pool : MyMonoPool<Vector3, Vector3, Transform, BearFXDirected>
        {
            public override float LifeTime => BearFXDirected.LifeTime;
        }
        
        public void OnDespawned()
        {
            particles.Stop(true);
        }

        public void OnSpawned(Vector3 position, Vector3 direction, Transform parent)
        {
            // This is the direction's angle in the XY plane, so (0, 1) gives 90 degrees; it
            // rotates only the particles, about Z.
            var angle = Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg;
            particles.transform.localRotation = Quaternion.AngleAxis(angle, Vector3.forward);
            transform.SetParent(parent, false);
            transform.position = position;
            particles.Play(true);
        }
    }
}
