/*
 * Pooled particle effect that plays its particle system when taken from the pool and stops it when
 * returned; it takes no spawn arguments, so placement is up to the caller.
 */
using Custom;
using DG.Tweening;
using UnityEngine;
using Zenject;

public class PlayPushVFX  : MonoBehaviour, IPoolable
{
    [SerializeField] private ParticleSystem particlesRoot;
    private ParticleSystem.MainModule mainModule;
    private bool isMainModuleConfigured;
    public void OnDespawned()
    {
        particlesRoot.Stop();
    }
    public void OnSpawned()
    {
        // The main module handle is read only on the first spawn, and the flag keeps later spawns
        // from reading it again.
        if (isMainModuleConfigured == false)
        {
            mainModule = particlesRoot.main;
            isMainModuleConfigured = true;
        }
        particlesRoot.Play();
    }

    public class Pool : MonoPoolableMemoryPool<PlayPushVFX> { }
}
