/*
 * Pooled straight-flying arrow. SetDirection sets its heading, a fixed speed, the owner, the
 * sprite angle and a lifetime timer. Streams set up once in Start push it each physics step and
 * handle trigger hits. A hit on an IDamagable deals damage aimed from the arrow toward the target,
 * and any hit or timeout calls Dispose. OnDespawned clears motion, owner and timer before reuse.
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

public class SwampBossPechenegArrow : Projectile
{
    private StatsManager statsManager;
    private Rigidbody2D rb;
    private GameObject owner;

    private IDisposable lifeTimeTrigger;
    private Vector3 targetDirection;
    private float speed;
    private Transform gfx;
    
    [Inject]
    private void Init(StatsManager statsManager)
    {
        this.statsManager = statsManager;
    }
    
    private void Awake()
    {
        rb = GetComponent<Rigidbody2D>();
        // Caches the body and the child named GFX that the damage direction later reads.
        gfx = transform.Find("GFX");
    }


    private void Start()
    {
        // AddForce uses the default Force mode, so the arrow keeps accelerating along
        // targetDirection. A zero direction, as left by OnDespawned, stops the pushing.
        Observable.EveryFixedUpdate().Where(_ => targetDirection != Vector3.zero).Subscribe(_ =>
        {
            rb.AddForce(targetDirection * speed);
        }).AddTo(this);
        
        // Triggers from the owner's own collider are ignored, so the shooter is never hit.
        this.OnTriggerEnter2DAsObservable().Where(x => x.gameObject != owner).Subscribe(collider =>
        {
            var damagable = collider.GetComponent<IDamagable>();
            if (damagable == null)
            {
                // Colliders without IDamagable still consume the arrow, without dealing damage.
                Dispose();
                return;
            }

            var dmg = statsManager.GetDamageData(ColorStorage.Effects.White, transform.position, true, damagable);
            dmg.Owner = null;
            // The knockback direction adds the negated right vector of GFX to the vector toward
            // the target, then normalizes the sum.
            dmg.AttackDirection = damagable.GameObject.transform.position - transform.position + gfx.transform.right * -1;
            dmg.AttackDirection = dmg.AttackDirection.normalized;
            damagable.DealDamage(dmg);
            Dispose();
        }).AddTo(this);
    }

    public override void OnDespawned()
    {
        targetDirection = Vector3.zero;
        rb.velocity = Vector2.zero;
        rb.angularVelocity = 0f;
        owner = null;
        // Disposes the lifetime timer so it cannot fire Dispose after this instance has been
        // reused.
        lifeTimeTrigger?.Dispose();
    }
    
    public override void SetDirection(Vector3 direction, float lifeTime, GameObject owner)
    {
        targetDirection = direction;
        speed = 50;
        this.owner = owner;
        
        transform.rotation = Quaternion.identity;
        float _angle = Mathf.Atan2(targetDirection.y, targetDirection.x) * Mathf.Rad2Deg;
        // Atan2 turns the heading into degrees for the first child. Direction (0,1) gives 90°, and
        // (-1,0) gives 180°.
        transform.GetChild(0).localRotation = Quaternion.AngleAxis(_angle, Vector3.forward);
        
        // The timer subscription is added to the base class's disposable as well as kept in
        // lifeTimeTrigger.
        lifeTimeTrigger = Observable
            .Timer(TimeSpan.FromSeconds(lifeTime))
            .FirstOrDefault()
            .Subscribe(_ => Dispose())
            .AddTo(disposable);
    }

    public class Factory : Factories.ObservableFactory<Vector2, SwampBossPechenegArrow>
    {
    }
}
