/*
 * Pooled fly swarm that hurts the player for as long as the player stays inside its trigger.
 * Trigger enter records the first player, trigger exit clears that player, and an Update stream
 * deals damage once per damageInterval while a player is recorded. OnSpawned places the swarm and
 * starts its sound and particles; OnDespawned stops them and forgets the player, so a reused swarm
 * starts without a target.
 */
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

public class RiseOfFlyes : MonoBehaviour, IPoolable<Vector3, GameObject>
{
    // Компоненты
    [SerializeField]
    private ParticleSystem flyParticles;
    private StatsManager statsManager;
    private Pool pool;
    private Rigidbody2D rb;
    private AudioContainer audioContainer;
    private GameObject owner;
    private AudioManagerFmod audioManager;
    private Transform gfx;
    // Объект отвечающий за жизнь
    private IDisposable LifeTimeTrigger;
    // Вектор направления полёта, задаётся сразу
    private Vector3 targetDirection;
    private PlayerStateBehaviour player;
    [SerializeField]
    private float damageInterval = 0.5f;
    private readonly (float force, float duration) cameraShakeParams = (3, 0.2f);
    private CompositeDisposable disposable = new CompositeDisposable();

    /// <summary>
    /// Time.time of the last hit; it is not reset on despawn, so a reused swarm measures its
    /// interval from the previous hit.
    /// </summary>
    private float lastHitTime;
    private FMOD.Studio.EventInstance flySound;

    // Инджект компонентов (на случай, если будем использовать разные статс менеджеры и пулы)
    [Inject]
    private void Init(StatsManager statsManager, Pool pool, AudioManagerFmod audioManager) 
    {
        this.pool = pool;
        this.statsManager = statsManager;
        this.audioManager = audioManager;
    }
    public Type Type => GetType();
    void Awake()
    {
        rb = GetComponent<Rigidbody2D>();
        audioContainer = GetComponentInChildren<AudioContainer>();
        gfx = transform.Find("GFX");
    }

    void Start()
    {
        // With damageInterval 0.5, a player entering at t=10 long after the last hit is hit at
        // once, then again after 10.5, 11 and so on until exit.
        Observable
            .EveryUpdate()
            .Where(_ => player != null && Time.time > lastHitTime + damageInterval)
            .Subscribe(_ =>
            {
                lastHitTime = Time.time;
                DamagePlayer();
            })
            .AddTo(this);
        // The player == null check keeps only the first player that entered; later enters are
        // ignored until exit clears it.
        gameObject
            // Реактивна подписка на OnTriggerEnter
            .OnTriggerEnter2DAsObservable()
            .Where(_ => gameObject.activeInHierarchy && player == null)
            // Проверяем на то, что столкнулись с героем
            .Where(x => x.GetComponent<PlayerStateBehaviour>() != null)
            .Subscribe(collider =>
            {
                player = collider.GetComponent<PlayerStateBehaviour>();
            }).AddTo(this);
        // Only the recorded player's exit clears it, so other colliders leaving do not stop the
        // damage.
        gameObject
            .OnTriggerExit2DAsObservable()
            .Where(x => player != null && x.GetComponent<PlayerStateBehaviour>() == player)
            .Subscribe(_ => player = null)
            .AddTo(this);
    }

    private void DamagePlayer()
    {
        // Получение данных об уроне
        var damageData = statsManager.GetDamageData(ColorStorage.Effects.White, transform.position, true, player, StateReactionType.Default);
        damageData.Owner = null;
        // Нанесение запечатлённого урона объекту
        player.DealDamage(damageData);
        // Each hit also sends the fixed shake of force 3 for 0.2 seconds to the player's camera
        // stream.
        player.OnCameraShake.OnNext(cameraShakeParams);
        audioManager.Play(new FmodAudioData("Actors/Enemies/FlyCaller/FlyesAttack",transform));
    }

    public void OnSpawned(Vector3 position, GameObject owner) 
    {
        transform.position = position;
        // The instance is kept so OnDisable and OnDespawned can stop this sound.
        flySound = audioManager.Play(new FmodAudioData("Actors/Enemies/FlyCaller/FlyesFly", transform));
        this.owner = owner;
        flyParticles.Play();
    }

    public void SetDirection(Vector2 direction) 
    {
        targetDirection = direction;
    }
    /// <summary>
    /// Stops the sound even when the object is disabled without going back through the pool.
    /// </summary>
    private void OnDisable()
    {
        flySound.stop(FMOD.Studio.STOP_MODE.IMMEDIATE);
    }
    public void OnDespawned() 
    {
        flyParticles.Stop();
        flySound.stop(FMOD.Studio.STOP_MODE.IMMEDIATE);
        disposable?.Clear();
        //Очищаем свойства
        //Очищаем вектор движения
        targetDirection = Vector3.zero;
        owner = null;
        // Clearing player stops the damage stream; otherwise a reused swarm would keep hitting the
        // last player.
        player = null;
    }

    // Класс, для получения объекта из пула на основе Base библиотеки
    public class Pool : MyMonoPool<Vector3, GameObject, RiseOfFlyes>
    {
    }
}
