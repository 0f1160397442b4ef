/*
 * Physics sphere that holds a cloned effect and hands copies of it to characters it touches. Init
 * resets the sphere and flings it in a random direction. From then on, trigger streams copy the
 * effect onto enemies as soon as they enter. A player inside gets a copy once per delayForPlayer
 * seconds. ApplyMagnetic and ApplyExplosive add optional behaviours whose subscriptions live in
 * Disposable, which OnDisable clears. Each copy is announced on OnCollided just before it is
 * added.
 */
using System;
using System.Linq;
using Communicate;
using Custom;
using Effects.Base;
using Effects.Concrete;
using Models;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using Zenject;

namespace Effects
{
    public class EffectSphere : MonoBehaviour
    {
        [SerializeField] private Rigidbody2D rigidbody;
        [SerializeField] private float spawnForce = 3f;
        [SerializeField] private float delayForPlayer = 1f;
        [SerializeField] private EffectSpark effectSpark;

        private ExtendableEffect assignedEffect;
        private EffectParticle.Pool particlesPool;
        private bool isCloning;
        /// <summary>
        /// Emits each character just before it receives a copy of the effect.
        /// </summary>
        public Subject<StateBehaviour> OnCollided = new Subject<StateBehaviour>();

        public Rigidbody2D Rigidbody => rigidbody;
        /// <summary>
        /// Time of the last player enter, exit or copy. The player repeat delay counts from it.
        /// </summary>
        private float lastCollidedTime;
        private PlayerStateBehaviour lastCollidedPlayer;
        
        public CompositeDisposable Disposable { get; } = new CompositeDisposable();

        private CurseExplosionParticles.Pool curseExplosionParticles;
        private EffectSpark.Pool effectSparkPool;

        [Inject]
        private void Init(EffectParticle.Pool particlesPool,
            CurseExplosionParticles.Pool curseExplosionParticles, EffectSpark.Pool effectSparkPool)
        {
            this.particlesPool = particlesPool;
            this.curseExplosionParticles = curseExplosionParticles;
            this.effectSparkPool = effectSparkPool;
        }

        private void Awake()
        {
            // Overwrites the serialized reference with the component on this object.
            rigidbody = GetComponent<Rigidbody2D>();
        }

        private void Start()
        {
            this.OnTriggerEnter2DAsObservable()
                .Select(x => x.GetComponent<StateBehaviour>())
                .Where(x => x != null)
                .Do(x =>
                {
                    // Player entry is recorded before the enemy filter, so players get no copy
                    // here. The update loop below hands theirs out after the delay.
                    if (x.TryGetComponent<PlayerStateBehaviour>(out var collidedPlayer))
                    {
                        lastCollidedPlayer = collidedPlayer;
                        lastCollidedTime = Time.time;
                    }
                })
                .Where(x => x.GetComponent<EnemyStateBehaviour>() != null)
                .Where(_ => assignedEffect != null && isCloning)
                .Subscribe(x =>
                {
                    this.OnCollided.OnNext(x);
                    x.AddEffect(assignedEffect.Utils.CloneExtendable());
                }).AddTo(this);
            
            
            // Only players are tracked on exit; enemies leaving change nothing.
            this.OnTriggerExit2DAsObservable()
                .Select(x => x.GetComponent<PlayerStateBehaviour>())
                .Where(x => x != null)
                .Subscribe(_ =>
                {
                    lastCollidedPlayer = null;
                    lastCollidedTime = Time.time;
                }).AddTo(this);



            // Example with delayForPlayer 1: a player entering at t=2 gets copies just after t=3,
            // 4 and 5 while still inside, because each copy resets lastCollidedTime.
            Observable.EveryUpdate()
                .Where(_ => lastCollidedPlayer != null)
                .Where(_ => Time.time > lastCollidedTime + this.delayForPlayer)
                .Where(_ => assignedEffect != null && isCloning)
                .Subscribe(_ =>
                {
                    OnCollided.OnNext(lastCollidedPlayer);
                    lastCollidedPlayer.AddEffect(assignedEffect.Utils.CloneExtendable());
                    lastCollidedTime = Time.time;
                }).AddTo(this);

            // With a fire effect, SetTemperature receives this frame's delta on every frame a
            // player is tracked.
            Observable.EveryUpdate()
                .Where(_ => lastCollidedPlayer != null)
                .Where(_ => assignedEffect != null && isCloning && assignedEffect is FireEffect)
                .Subscribe(_ =>
                {
                    lastCollidedPlayer.SetTemperature(Time.deltaTime);
                }).AddTo(this);
        }

        public void ApplyMagnetic(float force, float radius, LayerMask mask, Effect effect)
        {
            rigidbody.simulated = true;
            // Every half second it scans the radius for the first collider whose StateBehaviour's
            // manager lacks this effect type. When it finds one, First ends the scan and the
            // sphere steers toward that target on each fixed update.
            Observable.Interval(TimeSpan.FromSeconds(0.5)).Select(_ => Physics2D.OverlapCircleAll(transform.position, radius, mask))
                .Where(x => x != null && x.Length != 0)
                .Select(colliders =>
                {
                    return colliders.FirstOrDefault(x =>
                        x != null && !x.GetComponent<StateBehaviour>().EffectManager.Contains(effect.GetType()));
                })
                .Where(x => x != null)
                .First()
                .SelectManyLatest(x => Observable.EveryFixedUpdate().Select(_ => x))
                .Subscribe(x =>
                {
                    var dir = x.transform.position - transform.position;
                    // Velocity is assigned rather than added, so the sphere heads straight at the
                    // target at speed force on each step.
                    this.rigidbody.velocity = (dir.normalized).ToVector2() * force;
                }).AddTo(this.Disposable);
        }
        
        public void ApplyExplosive(float lifeTime, float damage, float radius, LayerMask mask, Color color, DamageSource source, bool isCloning = true)
        {
            // Passing false stops both the trigger path and the update loops from handing out
            // copies.
            this.isCloning = isCloning;
            // After lifeTime seconds it damages each IDamagable in the radius, spawns the
            // explosion plus a tinted particle on each target, then returns the spark to its pool.
            Observable.Timer(TimeSpan.FromSeconds(lifeTime))
                .Subscribe(_ =>
                {
                    var targets = Physics2D.OverlapCircleAll(transform.position, radius, mask);
                    curseExplosionParticles.Spawn(transform.position, radius, null);
                    foreach (var target in targets)
                    {
                        var targetDamagable = target.GetComponent<IDamagable>();
                        if (targetDamagable == null)
                            continue;
                        targetDamagable.DealDamage(new DamageData(damage, 0f, 0f,
                            ColorStorage.Effects.Curse.Ui, transform.position, false, targetDamagable, default,
                            StateReactionType.DoNothing, default, true, null, source));
                        particlesPool.Spawn(targetDamagable.GameObject.transform.position,
                            targetDamagable.GameObject.transform, color);
                    }
                    
                    // Despawns the owning spark rather than this sphere, because the sphere is a
                    // child listed in that spark's settings.
                    effectSparkPool.Despawn(this.effectSpark);
                }).AddTo(Disposable);
        }

        private void OnDisable()
        {
            // Cancels magnetic and explosive subscriptions so a reused sphere starts without them.
            // Trigger and update streams are bound to the object and survive.
            Disposable?.Clear();
            rigidbody.velocity = Vector2.zero;
        }

        public void Init(Vector3 position, ExtendableEffect assignedEffect)
        {
            lastCollidedPlayer = null;
            lastCollidedTime = Time.time;
            transform.position = position;
            // Keeps its own clone with ElapsedTime set to zero, so each spawn starts timing from
            // zero.
            this.assignedEffect = assignedEffect.Utils.CloneExtendable();
            this.assignedEffect.Data.ElapsedTime = 0;
            this.isCloning = true;
            rigidbody.simulated = true;
            // Impulse of spawnForce in a random direction. Normalizing gives the same speed
            // whatever point insideUnitCircle returns.
            rigidbody.AddForce(UnityEngine.Random.insideUnitCircle.normalized * this.spawnForce, ForceMode2D.Impulse);
        }
    }
}
