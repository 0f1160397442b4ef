/*
 * Plays a pooled magic circle. Spawning positions the circle and plays its appear animation and
 * sound; then, unless auto-explosion is off, Explode runs either at once or after explosionTime.
 * Explode plays the explosion animation and returns the circle to its pool one second later.
 */
using System;
using Custom;
using DG.Tweening;
using InsaneScatterbrain.Extensions;
using Managers;
using Models;
using UniRx;
using UnityEngine;
using Zenject;
using Random = System.Random;

public class MagicCircle : MonoBehaviour, IPoolable<Vector3, bool, bool>
{
    [SerializeField] private Animator animator;
    [SerializeField] private string appearAnimationName = "Appearing";
    [SerializeField] private string explodeAnimationName = "Explode";

    [SerializeField] private float explosionTime = 1f;

    public const float LifeTime = 1;

    public const float LifeTimeAfterExplode = 1f;

    private AudioManagerFmod audioManager;

    private Pool selfPool;

    [Inject]
    private void Init(AudioManagerFmod audioManager, Pool pool)
    {
        this.audioManager = audioManager;
        selfPool = pool;
    }

    public void OnSpawned(Vector3 position, bool isInstantExplode, bool isAutoExplode = true)
    {
        transform.position = position;
        animator.Play(appearAnimationName);

        audioManager.Play(new FmodAudioData("Actors/Enemies/Magician/MagicianCircleAppear", transform));

        // With auto-explosion off, the circle stays until a caller invokes Explode; nothing in
        // this method despawns it.
        if (!isAutoExplode)
        {
            return;
        }

        Observable.Timer(TimeSpan.FromSeconds(isInstantExplode ? 0f : explosionTime))
            .First()
            .Subscribe(_ =>
            {
                Explode();
            })
            .AddTo(this);
    }
    
    /// <summary>
    /// Callable from other code; each call schedules its own despawn one second later.
    /// </summary>
    public void Explode()
    {
        animator.Play(explodeAnimationName);
        
        audioManager.Play(new FmodAudioData("Actors/Enemies/Magician/MagicianCircleAppear", transform));
        
        Observable.Timer(TimeSpan.FromSeconds(1f))
            .First()
            .Subscribe(_ => selfPool.Despawn(this))
            .AddTo(this);
    }

    public void OnDespawned()
    {
    }

    public class Pool : MyMonoPool<Vector3, bool, bool, MagicCircle>
    {
    }
}
