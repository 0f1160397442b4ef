/*
 * A pooled projectile that is spawned at a position and parented to its owner so it moves with it.
 * Calling LaunchFireBall returns it to its pool container and moves it toward a target transform
 * on each physics step. On arrival it damages every IDamagable found within splashRadius on the
 * Enemy and GhostEnemy layers, then plays a sound, spawns an explosion effect and despawns. Each
 * frame it turns to face its direction of travel. Hitting a non-owner collider despawns it early
 * when no enemies are near that collider. OnDespawned clears the launch subscription and resets
 * the flags and rotation for the next use.
 */
using System.Collections.Generic;
using System.Linq;
using Communicate;
using Custom;
using DG.Tweening;
using FMOD.Studio;
using Managers;
using Models;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using Zenject;

public class FireBall : MonoBehaviour, IPoolable<Vector3, float, GameObject>
{
    private float speed;
    private GameObject owner;
    private Pool pool;
    private ExplosionVFX.Pool explosionPool;
    private AudioManagerFmod audioManager;
    private Rigidbody2D rb;
    private DamageData damageData;
    private bool launched;
    private float splashRadius;
    private Transform poolTransform;
    private bool despawned;
    /// <summary>
    /// Holds the launch movement subscription; clearing it on despawn stops the movement.
    /// </summary>
    protected CompositeDisposable disposable = new CompositeDisposable();


    [Inject]
    private void Init(
        Pool pool,
        ExplosionVFX.Pool explosionPool,
        AudioManagerFmod audioManager)
    {
        this.pool = pool;
        this.explosionPool = explosionPool;
        this.audioManager = audioManager;
    }

    private void Awake()
    {
        rb = GetComponent<Rigidbody2D>();
    }
    private void Start()
    {
        // Pairs consecutive positions. Previous minus current points backward, so aligning -up
        // with it makes up point along travel. Angles under 0.001° are ignored to avoid jitter
        // while stationary.
        Observable.EveryUpdate()
            .Where(_ => gameObject.activeInHierarchy)
            .Select(_ => transform.position)
            .Pairwise()
            .Subscribe(x =>
            {
                var angle = Vector2.SignedAngle(-transform.up, x.Previous - x.Current);
                if (Mathf.Abs(angle) >= 0.001f)
                {
                    var eulerAngles = transform.eulerAngles;
                    eulerAngles.z += angle;
                    transform.eulerAngles = eulerAngles;
                }
            })
            .AddTo(this);
        // A collision despawns the ball only if no enemies surround the struck collider; otherwise
        // the ball keeps flying to its target.
        gameObject
            .OnTriggerEnter2DAsObservable()
            .Where(_ => launched)
            .Where(x => x.gameObject != owner)
            .Subscribe(collider =>
            {
                var enemies = GetEnemies(collider.transform.position, splashRadius);
                if (enemies.Count == 0)
                {
                    pool.Despawn(this);
                }
            })
            .AddTo(this);
    }

    public void LaunchFireBall(Transform enemy, float speed, DamageData damageData)
    {
        // The lerp fraction. Each step recomputes lerpDuration from the remaining distance and
        // lerps from the current position. For distance 10, speed 5 and a 0.02s step, the first
        // increment is 0.01. Increments grow as the ball closes in.
        float timeElapsed = 0;
        Observable
            .EveryFixedUpdate()
            .Subscribe(_ =>
            {
                float lerpDuration = Vector2.Distance(transform.position, enemy.position) / speed;

                transform.position = Vector2.Lerp(transform.position, enemy.position, timeElapsed);
                timeElapsed += Time.deltaTime / lerpDuration;

                // The flag stops a repeat explosion on a later physics step before the
                // subscription is cleared.
                if (timeElapsed >= 1f && !despawned)
                {
                    despawned = true;
                    var enemies = GetEnemies(transform.position, splashRadius);
                    foreach (var e in enemies)
                    {
                        e.DealDamage(damageData);
                    }
                    audioManager.Play(new FmodAudioData("SFX/AOE/QuardianSpirit/Attack", transform));
                    explosionPool.Spawn(ExplosionVFX.Type.SpiritGuardian, transform.position, splashRadius / 2);
                    pool.Despawn(this);
                }
            })
            .AddTo(disposable);
        // Detaches from the owner so the owner's movement no longer carries the ball.
        transform.parent = poolTransform;
        launched = true;
        this.speed = speed;
        this.damageData = damageData;
    }

    /// <summary>
    /// Returns one entry per overlapping collider on either layer.
    /// </summary>
    private List<IDamagable> GetEnemies(Vector2 position, float radius)
    {
        return Physics2D.OverlapCircleAll(position, radius,
                LayerMask.GetMask("Enemy", "GhostEnemy"))
            .Select(collider => collider.GetComponent<IDamagable>())
            .ToList();
    }

    public void OnDespawned()
    {
        disposable.Clear();
        despawned = false;
        launched = false;

        // Resets both the first child's rotation and the root rotation, so the object needs at
        // least one child.
        transform.GetChild(0).localRotation = Quaternion.identity;
        transform.rotation = Quaternion.identity;
        owner = null;
    }

    public void OnSpawned(Vector3 position, float splashRadius, GameObject owner)
    {
        // Records the pool container as parent before reparenting under the owner; launch restores
        // it.
        poolTransform = transform.parent;
        transform.position = position;
        transform.parent = owner.transform;
        rb.bodyType = RigidbodyType2D.Kinematic;
        this.owner = owner;
        this.splashRadius = splashRadius;
    }

    public class Pool : MyMonoPool<Vector3, float, GameObject, FireBall>
    {
        public override float DespawnTime => 0.5f;
    }
}
