/*
 * Pooled hit effect that moves to a point, scales itself and its particles to the given radius,
 * spawns a hit splash there, plays its particles and then returns itself to its pool.
 */
using Custom;
using Zenject;
using UnityEngine;

public class HummerSplash : MonoBehaviour, IPoolable<Vector2, float, Color>
{
    [SerializeField]
    private ParticleSystem splashParticles;

    [Inject]
    private Pool pool;
    [Inject]
    private HitSplash.Pool splashPool;

    public void OnSpawned(Vector2 spawnPosition, float radius, Color color)
    {
        transform.position = spawnPosition;

        // Radius becomes diameter, so radius 0.5 gives scale (1, 1, 0); z stays zero for 2D.
        Vector3 scale = new Vector3(radius * 2, radius * 2, 0);
        transform.localScale = scale;
        splashParticles.transform.localScale = scale;

        splashPool.Spawn(spawnPosition);
        ShowSplash();
    }

    private void ShowSplash()
    {
        splashParticles.Play();
        // Despawn runs right after Play, in the same call.
        pool.Despawn(this);
    }

    public void OnDespawned()
    {
    }

    public class Pool : MyMonoPool<Vector2, float, Color, HummerSplash>
    {
        public override float DespawnTime => 1f;
    }
}
