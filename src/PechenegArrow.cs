using UnityEngine;
using Zenject;
using UniRx.Triggers;
using UniRx;
using Sirenix.Utilities;
using Communicate;
using System.Linq;
using Managers;
using Models;
using Custom;
using System;

/// <summary>
/// Pooled arrow. It is pushed every physics step along its direction. It despawns on the first
/// trigger that isn't its owner.
/// </summary>
public class PechenegArrow : MonoBehaviour, IPoolable<Vector3, Vector3, GameObject>
{
    public const float LifeTime = 2f;

    [SerializeField] private SimpleArrowParticles arrowParticles;
    private StatsManager statsManager;
    // Компоненты
    private Rigidbody2D rb;
    private AudioContainer audioContainer;
    private GameObject owner;
    // Вектор направления полёта, задаётся сразу
    private Vector3 targetDirection;
    // Скорость полёта, задаётся сразу
    private float speed;
    private Transform gfx;
    private Pool pool;
    private AudioManagerFmod audioManager;
    public Type Type => GetType();

    private readonly (float force, float duration) cameraShakeParams = (3, 0.2f);
    [Inject]
    private void Init(StatsManager statsManager, Pool pool, ArrowParticles.Factory particlesFactory, AudioManagerFmod audioManager)
    {
        this.statsManager = statsManager;
        this.pool = pool;
        this.audioManager = audioManager;
    }

    void Awake()
    {
        rb = GetComponent<Rigidbody2D>();
        audioContainer = GetComponentInChildren<AudioContainer>();
        gfx = transform.Find("GFX");
    }

    /// <summary>
    /// Start runs once per instance, so these subscriptions persist across pool reuses. They end
    /// when the object is destroyed.
    /// </summary>
    void Start()
    {
        // Реактивная подписка на FixedUpdate
        Observable
            .EveryFixedUpdate()
            // Проверка, на то, что мы задали направление
            .Where(_ => targetDirection != Vector3.zero)
            .Subscribe(_ => rb.AddForce(targetDirection * speed))
            .AddTo(this);
        gameObject
            // Реактивная подписка на OnTriggerEnter
            .OnTriggerEnter2DAsObservable()
            // Проверяем, чтобы мы не сталкивались сами с собой
            .Where(x => x.gameObject != owner)
            .Subscribe(collider =>
            {
                arrowParticles.Stop();
                arrowParticles.Hit();
                // Looked up on the hit collider only. A collider with no IDamagable on itself
                // counts as a miss: it plays the miss sound and despawns.
                var unit = collider.GetComponent<IDamagable>();
                if (unit == null)
                {
                    audioManager.Play(new FmodAudioData("SFX/PlayerArrowHit", transform));
                    pool.Despawn(this);
                    return;
                }
                audioManager.Play(new FmodAudioData("SFX/PechenegArrowHit", transform));
                var damageData = statsManager.GetDamageData(ColorStorage.Effects.White, transform.position, true, unit, StateReactionType.Default);
                damageData.Owner = null;
                // Mixes the offset to the unit with the reverse of GFX's facing, then normalizes.
                // For example, a unit 2 to the right with GFX facing right gives (2,0) - (1,0) =
                // (1,0).
                damageData.AttackDirection = (unit.GameObject.transform.position - transform.position + gfx.transform.right * -1);
                damageData.AttackDirection = damageData.AttackDirection.normalized;
                unit.DealDamage(damageData);
                if (unit is PlayerStateBehaviour player)
                {
                    player.OnCameraShake.OnNext(cameraShakeParams);
                }
                // Дэспавн объекта в любом случае
                pool.Despawn(this);
            }).AddTo(this);
    }

    // При создании естественно задаём все, кроме направления движения (Сбрасывать в .zero можно тут, если нужно)
    // Также меняем скорость, так как появление сразу тоже и вешаем эффекты на создание стрелы.
    public void OnSpawned(Vector3 position, Vector3 direction, GameObject owner)
    {
        transform.position = position;
        targetDirection = direction;
        // The speed is reset to 50 on every spawn.
        speed = 50;
        this.owner = owner;
        // Turns the first child to face the flight direction. For example, (0,1) gives 90 degrees
        // about z.
        var angle = Mathf.Atan2(targetDirection.y, targetDirection.x) * Mathf.Rad2Deg;
        transform.GetChild(0).localRotation = Quaternion.AngleAxis(angle, Vector3.forward);
    }


    public void OnDespawned()
    {
        //Очищаем свойства
        //Стрела больше не двигается
        targetDirection = Vector3.zero;
        // Clears momentum so a reused arrow doesn't start with its previous velocity.
        rb.velocity = Vector2.zero;
        rb.angularVelocity = 0f;
        transform.GetChild(0).localRotation = Quaternion.identity;
        transform.rotation = Quaternion.identity;
        owner = null;
    }

    // Класс, для получения объекта из пула на основе Base библиотеки
    public class Pool : MyMonoPool<Vector3, Vector3, GameObject, PechenegArrow>
    {
        /// <summary>
        /// The pool's lifetime comes from the arrow's LifeTime constant of 2 s.
        /// </summary>
        public override float LifeTime { get; } = PechenegArrow.LifeTime;
    }
}
