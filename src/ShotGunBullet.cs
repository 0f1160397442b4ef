/*
 * Pooled shotgun projectile that is pushed along a direction and despawns on its first trigger hit
 * against something other than its owner. OnSpawned sets position, direction, a random speed and a
 * two-second timer that only runs PlayDeath. The physics subscription and the trigger subscription
 * are made once in Start and last across pool reuses. OnDespawned resets movement, owner and the
 * isDead flag, and clears the timer.
 */
using System;
using Custom;
using Models;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using UnityEngine.Playables;
using Zenject;

public class ShotGunBullet : MonoBehaviour, IPoolable<Vector3, Vector3, GameObject>
{
    private readonly (float, float) cameraShakeParams = (3, 0.2f);
    private Managers.StatsManager statsManager;
    private ShotGunBullet.Pool pool;
    private Rigidbody2D rb;
    [SerializeField] private Collider2D collider;
    private CompositeDisposable disposable = new CompositeDisposable();
    public const float LifeTime = 2;
    private GameObject owner;
    private Managers.AudioManagerFmod audioManager;

    private IDisposable LifeTimeTrigger;

    private Vector3 targetDirection;
    private float speed;
    private bool isDead;
    public Type Type => GetType();

    [Inject]
    private void Init(Managers.StatsManager statsManager, ShotGunBullet.Pool pool,
        Managers.AudioManagerFmod audioManager)
    {
        this.pool = pool;
        this.statsManager = statsManager;
        this.audioManager = audioManager;
    }

    private void Awake()
    {
        rb = GetComponent<Rigidbody2D>();
    }

    private void Start()
    {
        // Force is added every physics step, so the bullet keeps accelerating while the direction
        // is non-zero. Despawn sets the direction to zero, which stops the force.
        Observable.EveryFixedUpdate().Where(_ => targetDirection != Vector3.zero)
            .Subscribe(_ => { rb.AddForce(targetDirection * speed); })
            .AddTo(this);

        // The first filter ignores the owner's own collider. The second drops hits while the
        // bullet is inactive in the hierarchy.
        collider.OnTriggerEnter2DAsObservable().Where(x => x.gameObject != owner)
            .Where(_ => gameObject.activeInHierarchy).Subscribe(
                collider =>
                {
                    var damagable = collider.GetComponent<Communicate.IDamagable>();
                    if (damagable == null)
                    {
                        // Any collider without IDamagable, such as a wall, ends the bullet without
                        // dealing damage.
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
        // Guards against playing the hit sound twice in one life: after a hit, or when the timer
        // fires on an object that is already inactive. isDead is only reset in OnDespawned.
        if (isDead || !gameObject.activeSelf)
            return;
        
        audioManager.Play(new FmodAudioData(
                "Actors/Enemies/FinalBoss/ShotgunBulletHitted",
                transform));
        isDead = true;
        LifeTimeTrigger.Dispose();
    }

    public void OnSpawned(Vector3 position, Vector3 direction, GameObject owner)
    {
        transform.position = position;
        targetDirection = direction;
        // Atan2 gives the direction's angle. For example, direction (0,1) gives 90°, which rotates
        // the first child about z to face upward.
        float angle = Mathf.Atan2(targetDirection.y, targetDirection.x) * Mathf.Rad2Deg;
        transform.GetChild(0).localRotation = Quaternion.AngleAxis(angle, Vector3.forward);
        // The integer overload of Random.Range excludes its maximum, so speed is a whole number
        // from 40 to 49.
        speed = UnityEngine.Random.Range(40, 50);
        audioManager.Play(new FmodAudioData("Actors/Enemies/FinalBoss/ShotgunBulletSpawned",
                transform));
        this.owner = owner;


        // Stored separately so PlayDeath can cancel it after a hit. It is also added to
        // disposable, which OnDespawned clears.
        LifeTimeTrigger = Observable.Timer(TimeSpan.FromSeconds(LifeTime)).FirstOrDefault().Subscribe(_ =>
        {
            PlayDeath();
        }).AddTo(disposable);
    }

    public void OnDespawned()
    {
        disposable?.Clear();
        targetDirection = Vector3.zero;
        rb.velocity = Vector2.zero;
        rb.angularVelocity = 0f;
        owner = null;
        isDead = false;
    }

    public class Pool : MyMonoPool<Vector3, Vector3, GameObject, ShotGunBullet>
    {
        public override float LifeTime { get; } = ShotGunBullet.LifeTime;
    }
}
