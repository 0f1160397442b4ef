/*
 * Thrown knife that a force pushes along its direction every physics step. It damages damagable
 * colliders it touches and disposes itself when its lifetime ends or when it has no penetrations
 * left. SetDirection must run after spawn: it creates the trail particles, stores direction and
 * owner, rotates the graphic and starts the lifetime timer. On a hit, damage data built from the
 * owner's stats goes through the owner's pre-hit streams before DealDamage, and each confirmed hit
 * is published on OnHit. OnDespawned clears the per-shot state so a pooled knife can be reused.
 */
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

public class KnifeProjectile : Projectile
{
    /// <summary>
    /// Distance the root is moved along the rotated child's right axis at launch.
    /// </summary>
    private const float ArrowSpawnFarness = .1f;
    
    public float DamageModifier { get; set; } = 1f;
    public StateReactionType stateReactionType = StateReactionType.NonStopping;
    public float Speed = 200;
    public  DamageSource DamageSource = DamageSource.SecondarySkill;

    private Rigidbody2D rb;
    private AudioContainer audioContainer;
    private GameObject owner;
    private Vector3 targetDirection;
    private ArrowParticles.Factory particlesFactory;
    private ArrowParticles particles;
    private AudioManagerFmod audioManager;

    [Inject]
    private void Init(ArrowParticles.Factory particlesFactory, AudioManagerFmod audioManager)
    {
        rb = GetComponent<Rigidbody2D>();
        audioContainer = GetComponentInChildren<AudioContainer>();
        this.particlesFactory = particlesFactory;
        this.audioManager = audioManager;
    }
    
    private void Start()
    {
        // The force is added again on every fixed step while the direction is non-zero.
        // OnDespawned zeroes the direction, which stops the push for a pooled instance.
        Observable.EveryFixedUpdate()
            .Where(_ => targetDirection != Vector3.zero)
            .Subscribe(_ => rb.AddForce(targetDirection * Speed))
            .AddTo(this);
        
        gameObject.OnTriggerEnter2DAsObservable()
            .Where(x => x.gameObject != owner && gameObject.activeInHierarchy)
            .Select(collider => collider.GetComponent<IDamagable>())
            .Where(damagable => damagable != null && damagable.IsDamagable)
            .Subscribe(damagable =>
            {
                particles.Hit();
                audioManager.Play(new FmodAudioData("SFX/PlayerArrowHit", transform));
                if (damagable == null)
                {
                    Dispose();
                    return;
                }

                DamageData damageData = owner.GetComponent<PlayerStateBehaviour>().StatsManagerPlayer.GetDamageData(ColorStorage.Effects.White, transform.position, true, damagable, stateReactionType, targetDirection, DamageSource);
                // The stats value is replaced by DamageAdditive, then scaled and rounded. For
                // example, an additive of 10 with a modifier of 1.25 gives 12.5, which Mathf.Round
                // turns into 12 because halves round to even.
                damageData.Value = DamageAdditive;
                damageData.Value *= DamageModifier;
                damageData.Value = Mathf.Round(damageData.Value);
                
                // Listeners on the owner's arrow and general pre-hit streams get the data before
                // DealDamage applies it.
                StateBehaviour state = owner?.GetComponent<StateBehaviour>();
                if (state != null)
                {
                    state.OnPreArrowHit.OnNext(damageData);
                    state.OnPreHit.OnNext(damageData);
                }
                DamageResponseData damageResponseData = damagable.DealDamage(damageData);

                if (damageResponseData != null && damageResponseData.IsDamaged)
                {
                    OnHit.OnNext(damageResponseData);
                }

                // Each hit while the count is above zero uses up one penetration and leaves the
                // knife flying. With a count of 2, it passes two targets and is disposed on the
                // third.
                if (PenetrationCount > 0)
                {
                    PenetrationCount--;
                    return;
                }

                particles.Stop();
                Dispose();
            })
            .AddTo(this);
    }

    public void SetParticleColor(Color color)
    {
        particles.SetParticleColor(color);
    }

    public override void SetDirection(Vector3 direction, float lifeTime, GameObject owner)
    {
        // A zero direction falls back to right, so the angle and the force below always have a
        // heading.
        if (direction == Vector3.zero)
        {
            direction = Vector3.right;
        }
        
        particles = particlesFactory.Create(this);
        
        targetDirection = direction;
        this.owner = owner;
        
        audioManager.Play(new FmodAudioData("Actors/Players/Classes/Rogue/DaggerShot", transform));
        
        // Atan2 gives the heading in degrees, and the child is turned by that angle minus 90.
        // Direction (1,0) gives -90 and direction (0,1) gives 0.
        float angle = Mathf.Atan2(targetDirection.y, targetDirection.x) * Mathf.Rad2Deg;
        transform.GetChild(0).localRotation = Quaternion.AngleAxis(angle - 90, Vector3.forward);
        transform.position += transform.GetChild(0).transform.right * ArrowSpawnFarness;
        
        // The timer is added to the inherited disposable, not to this component. When it fires,
        // the knife is disposed whether or not it hit anything.
        Observable.Timer(System.TimeSpan.FromSeconds(lifeTime))
            .FirstOrDefault()
            .Subscribe(_ => Dispose())
            .AddTo(disposable);
    }

    public override void OnDespawned()
    {
        base.OnDespawned();
        // Unity's overloaded null check is true once the object is destroyed, so the reset below
        // is skipped in that case.
        if (transform == null) 
            return;

        targetDirection = Vector3.zero;
        transform.GetChild(0).localRotation = Quaternion.identity;
        transform.rotation = Quaternion.identity;
        owner = null;
        // Public per-shot fields go back to their defaults, so a reused knife does not carry
        // values from its last shot.
        DamageSource = DamageSource.SecondarySkill;
        PenetrationCount = 0;
        CritChanceAdditive = 0;
    }

    /// <summary>
    /// Particles stay null until SetDirection first runs, hence the check before stopping them.
    /// </summary>
    public override void Dispose()
    {
        if (particles != null)
        {
            particles.Stop();
        }
        base.Dispose();
    }
    
    public class Factory : ObservableFactory<Vector2, KnifeProjectile>
    {
    }
}
