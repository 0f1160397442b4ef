/*
 * Runs a pooled particle effect that marks a buff's area radius. Spawning caches the main module
 * once and starts playback, and despawning stops it. The Size, LifeTime and Counter setters then
 * adjust the running effect.
 */
using UniRx;
using UnityEngine;
using Zenject;

public class AOEBuffsRadiusView : MonoBehaviour, IPoolable
{
    [SerializeField] ParticleSystem particlesRoot;

    private ParticleSystem.MainModule mainModule;
    
    public float Size
    {
        get => mainModule.startSize.constant;
        // The setter writes the size multiplier scaled by 2.12 (Size = 1 gives 2.12), but the
        // getter reads the start-size constant.
        set => mainModule.startSizeMultiplier = value * 2.12f;
    }

    public float LifeTime
    {
        get => mainModule.startLifetime.constant;
        set => mainModule.startLifetime = value;
    }

    public float Counter
    {
        set
        {
            // Pauses only for values above 0 and at most 0.05. Zero, negative and larger values
            // leave playback as it is.
            if (value > 0 && value <= 0.05f)
            {
                particlesRoot.Pause();
            }
        }
    }

    private bool isMainModuleConfigured;

    public void OnDespawned()
    {
        particlesRoot.Stop();
    }

    public void OnSpawned()
    {
        if (!isMainModuleConfigured)
        {
            mainModule = particlesRoot.main;
            isMainModuleConfigured = true;
        }
        
        particlesRoot.Play();
    }

    public class Pool : MonoPoolableMemoryPool<AOEBuffsRadiusView>
    {
    }
}
