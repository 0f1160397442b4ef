/*
 * Pooled bubble projectile with a random speed. It follows the same launch, push and trigger flow
 * as the arrow, but plays a Death animation once through PlayDeath before each Dispose. Both a hit
 * and the lifetime timer route through PlayDeath. The isDead flag keeps the animation to a single
 * play, and OnDespawned resets it for the next spawn.
 */
using System;
using Communicate;
using Managers;
using Projectiles;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using Zenject;
using Custom;
using Random = UnityEngine.Random;

public class SwampBossSlugBubble : Projectile
{
    private StatsManager statsManager;
    private Animator animator;
    private Rigidbody2D rb;
    private GameObject owner;
    private Transform gfx;

    private IDisposable LifeTimeTrigger;
    private Vector3 targetDirection;
    private float speed;
    private bool isDead;
    
    [Inject]
    private void Init(StatsManager statsManager)
    {
        this.statsManager = statsManager;
    }
    
    private void Awake()
    {
        animator = GetComponentInChildren<Animator>();
        rb = GetComponent<Rigidbody2D>();
        gfx = transform.Find("GFX");
    }


    private void Start()
    {
        animator.Play("Walking");
        
        Observable.EveryFixedUpdate().Where(_ => targetDirection != Vector3.zero).Subscribe(_ =>
        {
            rb.AddForce(targetDirection * speed);
        }).AddTo(this);
        
        // Triggers are ignored from the owner and while the object is inactive in the hierarchy.
        this.OnTriggerEnter2DAsObservable().Where(x => x.gameObject != owner).Where(_ => gameObject.activeInHierarchy).Subscribe(collider =>
        {
            var damagable = collider.GetComponent<IDamagable>();
            if (damagable == null)
            {
                PlayDeath();
                Dispose();
                return;
            }

            var dmg = statsManager.GetDamageData(ColorStorage.Effects.White, transform.position, true, damagable);
            dmg.Owner = null;
            damagable.DealDamage(dmg);
            PlayDeath();
            Dispose();
        }).AddTo(this);
    }

    private void PlayDeath()
    {
        // The guard lets a hit and a timeout both call this while the Death animation starts only
        // once. It needs SetDirection to have created LifeTimeTrigger first.
        if (isDead) return;
        
        animator.Play("Death");
        isDead = true;
        // Cancels the pending lifetime callback so a later timeout does not run Dispose a second
        // time.
        LifeTimeTrigger.Dispose();
    }

    public override void OnDespawned()
    {
        targetDirection = Vector3.zero;
        rb.velocity = Vector2.zero;
        rb.angularVelocity = 0f;
        owner = null;
        // Clearing isDead lets the next spawn play Death again.
        isDead = false;
    }
    
    public override void SetDirection(Vector3 direction, float lifeTime, GameObject owner)
    {
        targetDirection = direction;
        this.owner = owner;
        // The int overload of Random.Range excludes 50, so the speed is a whole number from 40 to
        // 49.
        speed = Random.Range(40, 50);
        // When the timer fires, Death plays and the bubble is disposed. The subscription is added
        // to the base class's disposable.
        LifeTimeTrigger = Observable
            .Timer(TimeSpan.FromSeconds(lifeTime))
            .FirstOrDefault()
            .Subscribe(_ =>
            {
                PlayDeath();
                Dispose();
            })
            .AddTo(disposable);
    }

    public class Factory : Factories.ObservableFactory<Vector2, SwampBossSlugBubble>
    {
    }
}
