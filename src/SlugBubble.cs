/*
 * Pooled slug projectile that moves and hits the same way as the shotgun bullet, with animation
 * and arrow particles added. Awake caches the animator, rigidbody, audio container and the GFX
 * child. Start begins the walking animation and subscribes the physics force and the trigger
 * handler once per object. OnSpawned starts a two-second timer that plays the death animation and
 * sound. OnDespawned resets state, and OnDestroy disposes the per-spawn subscriptions.
 */
using System;
using Custom;
using Managers;
using Models;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using Random = UnityEngine.Random;
using Zenject;
using DG.Tweening;

public class SlugBubble : MonoBehaviour, IPoolable<Vector3, Vector3, GameObject>
{
    [SerializeField] private SimpleArrowParticles arrowParticles;
    private readonly (float, float) cameraShakeParams = (3, 0.2f);
    private StatsManager statsManager;
    private SlugBubble.Pool pool;
    private Animator animator;
    private Rigidbody2D rb;
    private CompositeDisposable disposable = new CompositeDisposable();
    public const float LifeTime = 2;
    private AudioContainer audioContainer;
    private GameObject owner;
    private Managers.AudioManagerFmod audioManager;

    private IDisposable LifeTimeTrigger;
    private Transform gfx;

    private Vector3 targetDirection;
    private float speed;
    private bool isDead;
    public Type Type => GetType();

    [Inject]
    private void Init(StatsManager statsManager, SlugBubble.Pool pool, Managers.AudioManagerFmod audioManager)
    {
        this.pool = pool;
        this.statsManager = statsManager;
        this.audioManager = audioManager;
    }

    private void Awake()
    {
        animator = GetComponentInChildren<Animator>();
        rb = GetComponent<Rigidbody2D>();
        audioContainer = GetComponentInChildren<AudioContainer>();
        gfx = transform.Find("GFX");
    }

    private void Start()
    {
        // Runs only once per object, in Start, so a reused bubble does not replay Walking on
        // spawn.
        animator.Play("Walking");

        // The force is added every physics step; at speed 45 and direction (1,0), that is a push
        // of 45 along x each step, so the bubble keeps speeding up.
        Observable.EveryFixedUpdate().Where(_ => targetDirection != Vector3.zero)
            .Subscribe(_ => { rb.AddForce(targetDirection * speed); })
            .AddTo(this);

        gameObject.OnTriggerEnter2DAsObservable().Where(x => x.gameObject != owner)
            .Where(_ => gameObject.activeInHierarchy).Subscribe(
                collider =>
                {
                    // The arrow particles stop and play their hit effect on every trigger, whether
                    // or not the collider can be damaged.
                    arrowParticles.Stop();
                    arrowParticles.Hit();
                    var damagable = collider.GetComponent<Communicate.IDamagable>();
                    // A collider without IDamagable ends the bubble with no damage.
                    if (damagable == null)
                    {
                        PlayDeath();
                        pool.Despawn(this);
                        return;
                    }

                    var damageData = statsManager.GetDamageData(ColorStorage.Effects.White,
                        transform.position, true, damagable, StateReactionType.Default);
                    // The hit is sent with no owner on its damage data.
                    damageData.Owner = null;

                    damagable.DealDamage(damageData);
                    if (damagable is PlayerStateBehaviour player)
                        player.OnCameraShake.OnNext(cameraShakeParams);
                    PlayDeath();

                    pool.Despawn(this);
                }).AddTo(this);
    }

    private void PlayDeath()
    {
        // The isDead flag makes the death animation and sound run once per life. It returns early
        // if the object is already inactive.
        if (isDead || !gameObject.activeSelf)
            return;
        
        animator.Play("Death");
        audioManager.Play(new FmodAudioData("Projectiles/SlugBubble/Hit",
                transform));
        isDead = true;
        LifeTimeTrigger.Dispose();
    }

    public void OnSpawned(Vector3 position, Vector3 direction, GameObject owner)
    {
        transform.position = position;
        targetDirection = direction;
        // The integer overload gives a whole-number speed from 40 to 49.
        speed = Random.Range(40, 50);
        audioManager.Play(new FmodAudioData("Projectiles/SlugBubble/Shot",
                transform));
        this.owner = owner;

        // Kept so that a hit can cancel the lifetime timer through PlayDeath before it fires.
        LifeTimeTrigger = Observable.Timer(TimeSpan.FromSeconds(LifeTime)).FirstOrDefault().Subscribe(_ =>
        {
            PlayDeath();
        }).AddTo(disposable);
    }

    public void OnDespawned()
    {
        // Clearing cancels the lifetime timer of this spawn. The Start subscriptions are bound to
        // the object itself and stay active.
        disposable?.Clear();
        targetDirection = Vector3.zero;
        rb.velocity = Vector2.zero;
        rb.angularVelocity = 0f;
        owner = null;
        isDead = false;
    }


    private void OnDestroy()
    {
        disposable?.Dispose();
    }

    public class Pool : MyMonoPool<Vector3, Vector3, GameObject, SlugBubble>
    {
        public override float LifeTime { get; } = SlugBubble.LifeTime;
        /// <summary>
        /// The bubble's despawn time is set to 0.3 seconds.
        /// </summary>
        public override float DespawnTime { get; } = 0.3f;
    }
}
