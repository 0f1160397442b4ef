/*
 * Pooled stun particle effect that starts its particle system each time it leaves the pool and
 * stops it on return, with the main module handle read on the first spawn only.
 */
using Custom;
using DG.Tweening;
using UnityEngine;
using Zenject;

public class PlayStunVFX : MonoBehaviour, IPoolable
{
    [SerializeField] private ParticleSystem particlesRoot;
    [Inject]
    private PlayStunVFX.Pool pool;
    private ParticleSystem.MainModule mainModule;
    private bool isMainModuleConfigured;
    public void OnDespawned()
    {
        particlesRoot.Stop();
    }
    public void OnSpawned()
    {
        if(isMainModuleConfigured == false)
        {
            mainModule = particlesRoot.main;
            isMainModuleConfigured = true;
        }
        particlesRoot.Play();
    }

    /// <summary>
    /// OnSpawned takes no arguments and moves nothing, so whoever spawns the effect must position
    /// it.
    /// </summary>
    public class Pool : MonoPoolableMemoryPool<PlayStunVFX> { }
}
