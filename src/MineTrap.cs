/*
 * Placed mine that, once SetDirection runs, shows its trigger and buff radii and drifts towards an
 * enemy inside its magnet range. It explodes a short delay after a damagable communicator enters
 * its radius collider, or when its lifetime ends. Explosion spawns a splash, removes the buff
 * radius, then damages and stuns every communicator on the enemy, ghost-enemy and rigid layers
 * within the enlarged blast radius. It then publishes confirmed hits and disposes the mine.
 * Subscriptions go to the inherited disposable. OnDespawned stops the placement sound started in
 * OnSpawned and destroys the particle instance created in SetDirection.
 */
using System;
using System.Linq;
using Communicate;
using Custom;
using Factories;
using Managers;
using Models;
using Projectiles;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using Zenject;

public class MineTrap : Projectile
{
    /// <summary>
    /// Seconds between an enemy entering the radius and the blast.
    /// </summary>
    [SerializeField] private float explosionDelay = .1f;
    /// <summary>
    /// Scales Diameter for the blast and its visuals: with a Diameter of 4 and a multiplier of 1.5,
    /// the blast diameter is 6.
    /// </summary>
    [SerializeField] private float additionalMultiplierForExplosion = 1.5f;
    [SerializeField] private CircleCollider2D radiusCollider;
    [SerializeField] private float magnetSpeed = 40f;
    [SerializeField] private TwinklingSpriteEffect twinklingSpriteEffect;
    [SerializeField] private ParticleSystem explosionArea;
    [SerializeField] private float explosionAreaYOffset;
    [SerializeField] private float stunForce = 1f;
    
    public float DamageModifier { get; set; } = 1f;
    public StateReactionType stateReactionType = StateReactionType.NonStopping;
    public float Diameter;
    public float MagnetDiameter;
    public float StunDuration;

    private GameObject owner;
    private Rigidbody2D rb;
    private Vector3 targetDirection;
    private AudioManagerFmod audioManager;
    private SplashRadius.Pool splashPool;
    private SplashRadius splash;
    private float spawnTime;
    private float lifeTime;
    private EffectFactory effectFactory;
    private FMOD.Studio.EventInstance placeAudioEvent;
    private AOERadiusManager aoeRadiusManager;
    private AOEBuffsRadiusView buffRadius;
    private ParticleSystem explosionAreaInstance;

    [Inject]
    private void Init
    (
        AudioManagerFmod audioManager, EffectFactory effectFactory, SplashRadius.Pool splashPool,
        AOERadiusManager aoeRadiusManager
    )
    {
        rb = GetComponent<Rigidbody2D>();
        this.audioManager = audioManager;
        this.splashPool = splashPool;
        this.effectFactory = effectFactory;
        this.aoeRadiusManager = aoeRadiusManager;
    }

    public override void OnDespawned()
    {
        base.OnDespawned();
        if (transform == null) 
            return;
        
        targetDirection = Vector3.zero;
        transform.GetChild(0).localRotation = Quaternion.identity;
        transform.rotation = Quaternion.identity;
        owner = null; 
        // The placement sound instance is stopped at once and then released.
        placeAudioEvent.stop(FMOD.Studio.STOP_MODE.IMMEDIATE);
        placeAudioEvent.release();
        if (explosionAreaInstance.gameObject != null)
        {
            GameObject.Destroy(explosionAreaInstance.gameObject);
        }
    }

    public override void OnSpawned(Vector2 worldPosition, IMemoryPool pool)
    {
        base.OnSpawned(worldPosition, pool);
        placeAudioEvent = audioManager.Play(new FmodAudioData("Actors/Players/Classes/Miner/BombPlace", transform));
    }

    public override void SetDirection(Vector3 direction, float lifeTime, GameObject owner)
    {
        this.owner = owner;
        // Detaching from any parent keeps the mine at its world position, independent of whatever
        // spawned it.
        transform.SetParent(null);
        // The collider object is scaled by Diameter on x and y, and the buff view gets half of it
        // as a radius: Diameter 4 gives 2.
        radiusCollider.transform.localScale = new Vector3(Diameter, Diameter, 0);
        float radius = Diameter / 2;
        buffRadius = aoeRadiusManager.SpawnRadius(transform, radius, lifeTime);
        buffRadius.transform.position = radiusCollider.transform.position.ResetZAxis();
        float multipliedDiameter = Diameter * additionalMultiplierForExplosion;
        Vector3 explosionPosition = new Vector3(transform.position.x, transform.position.y + explosionAreaYOffset, transform.position.z);
        // The particle instance is parented to the mine and raised by explosionAreaYOffset. It is
        // sized to the blast diameter.
        explosionAreaInstance = GameObject.Instantiate(explosionArea, explosionPosition, Quaternion.identity, transform);
        
        explosionAreaInstance.transform.localScale = new Vector3(multipliedDiameter, multipliedDiameter, 0);
        explosionAreaInstance.Play();
        
        // On each physics step, OverlapCircle returns one collider, if any, on the enemy layers
        // within half of MagnetDiameter. The mine is then pushed towards it along the unit
        // direction times magnetSpeed.
        Observable.EveryFixedUpdate()
            .Select((_) => Physics2D.OverlapCircle(transform.position, MagnetDiameter / 2, LayerMask.GetMask("Enemy", "GhostEnemy")))
            .Where(x => x != null)
            .Select(x => (x.transform.position - transform.position).normalized)
            .Subscribe((x) => rb.AddForce(x * magnetSpeed))
            .AddTo(disposable);
        
        // Each qualifying entry schedules an Explosion after explosionDelay seconds.
        radiusCollider.OnTriggerEnter2DAsObservable()
            .Where(x => x.gameObject != owner && gameObject.activeInHierarchy)
            .Select(collider => collider.GetComponent<ICommunicate>())
            .Where(enemy => enemy != null)
            .Where(damagable => damagable != null && damagable.IsDamagable)
            .Delay(System.TimeSpan.FromSeconds(explosionDelay))
            .Subscribe(enemy =>
            {
                Explosion();
            })
            .AddTo(disposable);

        // One second before the lifetime timer below fires, the twinkle effect speeds up.
        Observable.Timer(System.TimeSpan.FromSeconds(lifeTime - 1))
            .FirstOrDefault()
            .Subscribe(_ =>
            {
                twinklingSpriteEffect.SpeedUp();
            })
            .AddTo(disposable);
            
        
        // When the lifetime runs out, the tick is dropped if the object is already inactive, so
        // only an active mine explodes here.
        Observable.Timer(System.TimeSpan.FromSeconds(lifeTime))
            .Where(_ => gameObject.activeInHierarchy)
            .FirstOrDefault()
            .Subscribe(_ =>
            {
                Explosion();
            })
            .AddTo(disposable);
    }

    private void Explosion()
    {
        // The splash uses the same enlarged diameter as the blast.
        splash = splashPool.Spawn(transform.position, Diameter * additionalMultiplierForExplosion, Color.red);
        splash.DisableArea();
        aoeRadiusManager.DespawnRadius(buffRadius);

        // OverlapCircleAll takes a radius, so half the Diameter times the multiplier is passed:
        // Diameter 4 and 1.5 give a radius of 3.
        Collider2D[] colliders = Physics2D.OverlapCircleAll(transform.position, Diameter / 2 * additionalMultiplierForExplosion,
            LayerMask.GetMask("Enemy", "GhostEnemy", "Rigid"));

        var enemies = colliders.Select(collider => collider.GetComponent<ICommunicate>())
            .Where(x => x != null && gameObject.activeInHierarchy).ToArray();    
        StatsManagerPlayer statsManagerPlayer = owner.GetComponent<PlayerStateBehaviour>().StatsManagerPlayer;

        foreach (var enemy in enemies)
        {
            DamageData damageData = statsManagerPlayer.GetDamageData(ColorStorage.Effects.White, transform.position, true, enemy, stateReactionType, targetDirection);
            // The value is set directly to DamageAdditive. The attack direction is recomputed per
            // enemy as the unit vector from the mine to that enemy.
            damageData.Value = DamageAdditive;
            damageData.AttackDirection = (enemy.GameObject.transform.position - transform.position);
            damageData.AttackDirection = damageData.AttackDirection.normalized;
            
            StateBehaviour state = owner?.GetComponent<StateBehaviour>();
            if (state != null)
            {
                state.OnPreHit.OnNext(damageData);
            }  
            DamageResponseData damageResponseData = enemy.DealDamage(damageData);
            // A stun is requested for every enemy found, whether or not the damage landed. The
            // null-conditional skips enemies that have no behaviour manager.
            enemy.GetBehaviorManager()?.Stun(owner.transform, stunForce, StunDuration, new []
            {
                new FmodAudioData("SFX/ShieldBlock", enemy.GameObject.transform),
                new FmodAudioData("SFX/ShieldStun", enemy.GameObject.transform),
            }, 20);
            if (damageResponseData != null && damageResponseData.IsDamaged)
            {
                OnHit.OnNext(damageResponseData);
                state.OnHit.OnNext(damageResponseData);
            }
        }
        audioManager.Play(new FmodAudioData("Actors/Players/Classes/Miner/BombExplosion", transform, null, 0f, false));
        splash.ShowSplash(global::SplashRadius.SplashType.Default);
        // The mine is disposed after a single blast.
        Dispose();
    }

    public class Factory : ObservableFactory<Vector2, MineTrap>
    {
    }
}
