/*
 * Pooled projectile that a force pushes along its direction at a random speed. On touching a
 * non-owner collider that has IDamagable or ICommunicate, it damages the target when it can and
 * disposes itself. SetDirection stores direction, owner and speed and starts a lifetime timer.
 * PlayDeath cancels that timer once, using the isDead flag. OnDespawned clears motion and the flag
 * so the splinter can be reused. Damage comes from the injected StatsManager and is sent with no
 * owner.
 */
using System;
using Communicate;
using Factories;
using Managers;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using Zenject;

namespace Projectiles
{
    public class ExplodableBarrelSplinter : Projectile
    {
        private StatsManager statsManager;
        private Rigidbody2D rb;
        private GameObject owner;
        private Transform gfx;
        /// <summary>
        /// Handle to the lifetime timer, kept so a hit can cancel it before it fires.
        /// </summary>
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
            rb = GetComponent<Rigidbody2D>();
            // The GFX child is looked up by name once, when the object wakes.
            gfx = transform.Find("GFX");
        }

        private void Start()
        {
            Observable.EveryFixedUpdate()
                .Where(_ => targetDirection != Vector3.zero)
                .Subscribe(_ => rb.AddForce(targetDirection * speed))
                .AddTo(this);

            gameObject.OnTriggerEnter2DAsObservable()
                .Where(x => x.gameObject != owner)
                .Where(_ => gameObject.activeInHierarchy)
                .Where(x => x.GetComponent<IDamagable>() != null || x.GetComponent<ICommunicate>() != null)
                .Subscribe(collider =>
                {
                    IDamagable damagable = collider.GetComponent<IDamagable>();
                    
                    // A collider that only exposes ICommunicate takes no damage but still ends the
                    // splinter.
                    if (damagable == null)
                    {
                        PlayDeath();
                        Dispose();
                        return;
                    }
                  
                    var damageData =  statsManager.GetDamageData(ColorStorage.Effects.White, transform.position, true, damagable);
                    // The damage data is sent with a null Owner.
                    damageData.Owner = null;
                    damagable.DealDamage(damageData);
                    PlayDeath();
                    Dispose();
                })
                .AddTo(this);
        }

        /// <summary>
        /// The isDead flag makes this run once: both the hit path and the timer path call it, and
        /// only the first call disposes the timer.
        /// </summary>
        private void PlayDeath()
        {
            if (isDead)
                return;

            isDead = true;
            LifeTimeTrigger.Dispose();
        }
        
        public override void OnDespawned()
        {
            targetDirection = Vector3.zero;
            // Velocity and spin are zeroed so the force accumulated on the last flight does not
            // carry over to a reused splinter.
            rb.velocity = Vector2.zero;
            rb.angularVelocity = 0f;
            owner = null;
            isDead = false;
        }
        
        public override void SetDirection(Vector3 direction, float lifeTime, GameObject owner)
        {
            targetDirection = direction;
            this.owner = owner;
            // The integer overload of Random.Range is used, so speed is a whole number from 40 to
            // 49.
            speed = UnityEngine.Random.Range(40, 50);
            
            LifeTimeTrigger = Observable.Timer(TimeSpan.FromSeconds(lifeTime))
                .FirstOrDefault()
                .Subscribe(_ =>
                {
                    PlayDeath();
                    Dispose();
                })
                .AddTo(disposable);
        }
        
        public class Factory : ObservableFactory<Vector2, ExplodableBarrelSplinter>
        {
        }
    }   
}
