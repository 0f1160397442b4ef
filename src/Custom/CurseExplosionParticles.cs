/*
 * Pooled particle burst that is parented, placed and uniformly scaled when spawned, then stopped
 * and reset to unit scale when despawned.
 */
using DG.Tweening;
using Extensions;
using UnityEngine;
using Zenject;

namespace Custom
{
    public class CurseExplosionParticles : MonoBehaviour, IPoolable<Vector2, float, Transform>
    {
        [SerializeField] private ParticleSystem[] particles;
        private const int LifeTime = 5;

        public void OnDespawned()
        {
            particles.ForEach(x =>
            {
                x.Stop();
            });

            transform.localScale = Vector3.one;
        }

        public void OnSpawned(Vector2 position, float scale, Transform parent)
        {
            transform.SetParent(parent);
            transform.position = position;
            transform.localScale = new Vector3(scale, scale, scale);
            particles.ForEach(x => x.Play());
        }

        /// <summary>
        /// Reports the class's five-unit LifeTime constant to MyMonoPool.
        /// </summary>
        public class Pool : MyMonoPool<Vector2, float, Transform, CurseExplosionParticles>
        {
            public override float LifeTime => Custom.CurseExplosionParticles.LifeTime;
        }
    }
}
