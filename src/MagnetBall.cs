using UnityEngine;
using Zenject;
using UniRx;
using System;
using System.Linq;
using Custom;
using Managers;
using Models;
using DG.Tweening;
using FunkyCode;

/// <summary>
/// Pooled ball that flies along a direction. After a delay it stops and pulls enemies and the
/// player toward itself for the magnet duration, then despawns.
/// </summary>
public class MagnetBall : MonoBehaviour, IPoolable<Vector3, Vector3, float, float, float, float>
{
    // Имена игровых объектов внутри для манипуляции ими
    [SerializeField] private ParticleSystem particleSystem;
    // Компоненты
    private Rigidbody2D rb;
    // Вектор направления полёта, задаётся сразу
    private Vector3 targetDirection;
    // Скорость полёта, задаётся сразу
    private float speed;
    private float radius;
    private float delay;
    private float magnetDuration;
    // Показатель того, что мы уже притягиваем мобов, задаётся позже.
    private bool magnetIsActive;
    private float plauerMagnetForce;
    private Subject<Unit> onSpawned = new Subject<Unit>();
    // Объект в котором мы храним магнитный шар, чтобы можно было вернуть его обратно
    [Inject] private Pool pool;
    [Inject] private AudioManagerFmod audioManager;
    private bool isInited;

    private FMOD.Studio.EventInstance startAudio;
    private FMOD.Studio.EventInstance loopAudio;
    private FMOD.Studio.EventInstance endAudio;

    void Awake()
    {
        rb = GetComponent<Rigidbody2D>();
    }

    /// <summary>
    /// Propulsion runs while the direction is non-zero. Zeroing it at activation stops the pushing,
    /// but not the velocity already gained.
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
        // Every collider on the Enemy and GhostEnemy layers must have EnemyStateBehaviour. The
        // pull grows with distance: an enemy 2 units away gets force 200.
        Observable
            // Реактивная подписка на FixedUpdate
            .EveryFixedUpdate()
            // Проверка, на то, что притягиваем мобов
            .Where(_ => magnetIsActive == true)
            // Получаем RigidBody коллайдеров в радиусе
            .Select(_ => Physics2D.OverlapCircleAll(transform.position, radius, LayerMask.GetMask("Enemy", "GhostEnemy")).
                Select(x => x.GetComponent<EnemyStateBehaviour>().Rigidbody))
            .Subscribe(rb =>
            {
                // Добавляем им вектор направления к нашему шару
                rb.ForEach(x =>
                {
                    var targetDirection = (Vector2)transform.position - x.position;
                    x.AddForce(targetDirection *  100);
                });
                // Нашему герою применяем такой же, только силу чуть увеличиваем, чтобы он не вырывался из под наших чар
                var playerCollider = Physics2D.OverlapCircle(transform.position, radius, LayerMask.GetMask("Player"));
                if (playerCollider != null)
                {
                    var player = playerCollider.GetComponent<PlayerStateBehaviour>();
                    if (player != null)
                    {
                        if (player.Rigidbody != null)
                        {
                            var playerRb = player.Rigidbody;
                            var targetDirection = (Vector2)transform.position - playerRb.position;
                            // The player is pulled in the same way but scaled by plauerMagnetForce
                            // instead of 100.
                            playerRb.AddForce(targetDirection * plauerMagnetForce);
                        }
                    }
                }
            }).AddTo(this);
    }

    public void OnDespawned()
    {
        particleSystem.Stop();
        rb.velocity = Vector2.zero;
        rb.angularVelocity = 0f;
        // Assumes at least one child, whose rotation is reset along with this object's.
        transform.GetChild(0).localRotation = Quaternion.identity;
        transform.rotation = Quaternion.identity;
    }

    // При создании естественно задаём все, кроме направления движения (Сбрасывать в .zero можно тут, если нужно)
    // Также меняем скорость, так как появление сразу тоже и вешаем эффекты на создание шара.
    public void OnSpawned(Vector3 position, Vector3 direction, float delay, float duration, float radius, float plauerMagnetForce)
    {
        transform.position = position;
        targetDirection = direction;
        magnetDuration = duration;
        this.radius = radius;
        this.delay = delay;
        this.plauerMagnetForce = plauerMagnetForce;
        // The speed is fixed for every spawn; callers cannot set it.
        speed = 15;
        InitMagnet();
        onSpawned.OnNext(Unit.Default);

    }
    // Метод для выполнения всех манипуляций со временем и воспроизведения эффектов по его прохождении
    private void InitMagnet()
    {
        // Raises the darkness alpha of lightmap preset 0 by 0.3 over 1 s, for example 0.5 to 0.8.
        // The restore later uses the alpha captured on the first spawn, because that chain is
        // built only once.
        var lightmap = LightingManager2D.Get().profile.lightmapPresets.list[0];
        var currentAlpha = lightmap.darknessColor.a;
        DOTween.Sequence().
            Append(DOVirtual.Float(currentAlpha, currentAlpha + 0.3f, 1f, value => { lightmap.darknessColor = new Color(0, 0, 0, value); }))
            .Play();
        audioManager.Play(new FmodAudioData("SFX/ItemTake/RuneItem/BlackHoleIn", transform));
        particleSystem.Play();
        // The chain is built on the first spawn only and is reused through onSpawned. InitMagnet
        // must run before onSpawned.OnNext, since a Subject does not replay to late subscribers.
        // The delay and duration are read from the fields on each run.
        if (isInited == false)
        {
            onSpawned.SelectMany(_ => Observable.Timer(TimeSpan.FromSeconds(delay)))
                .Do(_ =>
                {
                    magnetIsActive = true;
                    targetDirection = Vector3.zero;
                    loopAudio = audioManager.Play(new FmodAudioData("SFX/ItemTake/RuneItem/BlackHoleLoop", transform));
                })
                .SelectMany(_ => Observable.Timer(TimeSpan.FromSeconds(magnetDuration)))
                .DoOnCancel(() =>
                {
                    // Stops the loop sound if the chain is disposed before the duration ends.
                    loopAudio.stop(FMOD.Studio.STOP_MODE.IMMEDIATE);
                    loopAudio.release();
                })
                .Subscribe(_ =>
            {
                lightmap.darknessColor = new Color(0, 0, 0, currentAlpha);
                pool.Despawn(this);
                magnetIsActive = false;
                loopAudio.stop(FMOD.Studio.STOP_MODE.IMMEDIATE);
                loopAudio.release();
                audioManager.Play(new FmodAudioData("SFX/ItemTake/RuneItem/BlackHoleIn", transform));
            }).AddTo(this);
           
            isInited = true;
        }
    }

    public class Pool : MyMonoPool<Vector3, Vector3, float, float, float, float, MagnetBall>
    {
    }
}
