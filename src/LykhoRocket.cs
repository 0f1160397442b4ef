/*
 * Runs one pooled rocket strike. After launch, a take-off effect and a landing marker appear; once
 * the take-off time passes, a landing effect starts at the target. When the landing time passes,
 * the marker is hidden and area damage is dealt. The spawned rocket despawns itself a fixed time
 * after impact, and despawning cancels any pending step.
 */
using System;
using Custom;
using DG.Tweening;
using Managers;
using Models;
using UniRx;
using UnityEngine;
using Zenject;

public class LykhoRocket : MonoBehaviour, IPoolable<Vector3, Vector3>
{
    [SerializeField] [Header("Настройки по умолчанию")]
    private float standartTakeOffAnimationTime = .5f;

    [SerializeField] private float standartLandingAnimationTime = .5f;
    [SerializeField] private float standartTakeOffAnimationSpeed = 3;
    [SerializeField] private float standartLandingAnimationSpeed = 1;
    /// <summary>
    /// Divides every wait and multiplies both animator speeds, so a value of 2 halves the whole
    /// sequence; it must be non-zero.
    /// </summary>
    [field: SerializeField] [field: Header("Модификатор скорости")] private float SpeedModifier { get; set; } = 1;

    [SerializeField] private GameObject takeOffVFX;
    [SerializeField] private GameObject landingCircle;
    [SerializeField] private GameObject landingFVX;
    [SerializeField] private OverlapDamager damager;

    private const float timeForDespawn = 2f;

    private Animator takeOffAnimator;
    private Animator landingAnimator;
    private Pool selfPool;
    private AudioManagerFmod audioManager;

    private CompositeDisposable disposable = new CompositeDisposable();
    private Vector3 landPosition;

    public float OverlapRadius => damager.OverlapRadius;

    [Inject]
    private void Init(Pool pool, AudioManagerFmod audioManager)
    {
        selfPool = pool;
        this.audioManager = audioManager;
        takeOffAnimator = takeOffVFX.GetComponent<Animator>();
        landingAnimator = landingFVX.GetComponent<Animator>();
    }

    private IObservable<long> Launch()
    {
        // All three effects are switched off first, then only the take-off effect and the landing
        // marker are turned on; the landing effect waits for the fall.
        takeOffVFX.SetActive(false);
        landingFVX.SetActive(false);
        landingCircle.SetActive(false);

        takeOffVFX.SetActive(true);
        landingCircle.SetActive(true);

        landingCircle.transform.position = landPosition;
        landingFVX.transform.position = landPosition;

        takeOffAnimator.speed = standartTakeOffAnimationSpeed * SpeedModifier;
        landingAnimator.speed = standartLandingAnimationSpeed * SpeedModifier;

        // For example, with SpeedModifier 2 the animators run at 6 and 2, the fall starts after
        // .25 s and impact comes .25 s after that.
        return Observable.Timer(TimeSpan.FromSeconds(standartTakeOffAnimationTime / SpeedModifier))
            .Do(_ =>
            {
                landingFVX.gameObject.SetActive(true);
                audioManager.Play(new FmodAudioData("Actors/Enemies/Likho/RocketFall", transform));
            })
            .SelectManyLatest(_ => Observable.Timer(TimeSpan.FromSeconds(standartLandingAnimationTime / SpeedModifier)))
            .Do(_ =>
            {
                landingCircle.gameObject.SetActive(false);
                damager.Damage();
                audioManager.Play(new FmodAudioData("Actors/Enemies/Likho/RocketLand", landingCircle.transform, null, 0, false));
            });
    }

    public void OnSpawned(Vector3 spawnPosition, Vector3 landingPosition)
    {
        transform.position = spawnPosition;
        this.landPosition = landingPosition;
        audioManager.Play(new FmodAudioData("Actors/Enemies/Likho/RocketLaunch", transform));
        // Despawns 2 / SpeedModifier seconds after impact. The subscription is added to disposable
        // so that OnDespawned can cancel it.
        Launch().SelectManyLatest(_ => Observable.Timer(TimeSpan.FromSeconds(2f / SpeedModifier)))
            .Subscribe(_ => { selfPool?.Despawn(this); }).AddTo(disposable);
    }

    public void OnDespawned()
    {
        disposable?.Clear();
    }

    /// <summary>
    /// Targets a random point exactly 5 units away; the launch is bound to this object and never
    /// despawns it.
    /// </summary>
    public void TestLaunch()
    {
        landPosition = transform.position + UnityEngine.Random.insideUnitCircle.normalized.ToVector3() * 5;
        Launch().Subscribe().AddTo(this);
    }

    public class Pool : MyMonoPool<Vector3, Vector3, LykhoRocket>
    {
    }
}
