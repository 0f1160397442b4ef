/*
 * Pooled area marker that is positioned and sized when spawned and shows its area particles until
 * ShowSplash plays a default or fire burst. ShowSplash then hides the area and returns the marker
 * to the pool. Init receives the pool by injection and turns area emission on once.
 */
using Custom;
using UnityEngine;
using Zenject;

public class SplashRadius : MonoBehaviour, IPoolable<Vector2, float, Color>
{
    public enum SplashType
    {
        Default,
        Fire,
    }

    [SerializeField]
    private ParticleSystem areaParticles;
    [SerializeField]
    private ParticleSystem splashParticles;
    [SerializeField]
    private ParticleSystem splashFireParticles;

    private Pool pool;

    [Inject]
    private void Init(Pool pool)
    {
        this.pool = pool;

        var emission = areaParticles.emission;
        emission.enabled = true;
    }

    public void OnSpawned(Vector2 spawnPosition, float diameter, Color color)
    {
        transform.position = spawnPosition;

        // Half the diameter is used as the scale, so a diameter of 4 gives a local scale of (2, 2,
        // 0).
        var scale = diameter / 2;
        transform.localScale = new Vector3(scale, scale, 0);
        // Restores the area scale, because DisableArea zeroes it before despawn and instances are
        // reused.
        areaParticles.transform.localScale = Vector3.one;
    }

    public void ShowSplash(SplashType splashType = SplashType.Default)
    {
        switch (splashType)
        {
            case SplashType.Default:
                splashParticles.Play(true);
                break;
            case SplashType.Fire:
                splashFireParticles.Play(true);
                break;
        }

        // The area is hidden before despawning, so only the burst stays visible.
        DisableArea();
        pool.Despawn(this);
    }

    public void DisableArea()
    {
        // Hides the area by scaling it to zero. Emission stays enabled from Init.
        areaParticles.transform.localScale = Vector3.zero;
    }

    public void OnDespawned()
    {
    }

    public class Pool : MyMonoPool<Vector2, float, Color, SplashRadius>
    {
        public override float DespawnTime => 0.5f;
    }
}
