/*
 * Pooled fire projectile from a totem buff, pushed along a direction at a caller-chosen speed.
 * OnSpawned stores the owner, damage and buff, starts the flying sound and schedules a despawn
 * after two seconds. On a trigger hit against anything other than the owner, the buff's saved
 * damage modifier grows. A damageable target is then hit with fire damage, and the projectile
 * despawns either way. OnDespawned cancels the timer and stops the sound.
 */
using Buffs;
using Custom;
using DG.Tweening;
using UnityEngine;
using Random = UnityEngine.Random;
using Zenject;
using UniRx;
using UniRx.Triggers;
using System;
using Managers;
using Sirenix.OdinInspector;
using Utils;
using Models;

public class TotemFire : MonoBehaviour, IPoolable<Vector3, Vector3, PlayerStateBehaviour, float, float, FireTotemBuff>
{
    private Rigidbody2D rb;
    
    private UnityEngine.AudioSource audioSource;

    private PlayerStateBehaviour owner;

    private Vector3 targetDirection;
    private float speed;
    private float damage;
    private float lifeTime = 2f;
    private IDisposable lifeTimer;

    private TotemFire.Pool pool;
    private AudioManagerFmod audioManager;
    private FireTotemBuff buff;

    private FMOD.Studio.EventInstance flyingSound;

    [Inject]
    private void Init(TotemFire.Pool pool, AudioManagerFmod audioManager)
    {
        this.pool = pool;
        this.audioManager = audioManager;
    }

    private void Awake()
    {
        rb = GetComponent<Rigidbody2D>();
        audioSource = GetComponent<UnityEngine.AudioSource>();
    }


    private void Start()
    {
        // The force is added every physics step while the direction is non-zero. Despawn sets it
        // to zero.
        Observable.EveryFixedUpdate().Where(_ => targetDirection != Vector3.zero)
            .Subscribe(_ => { rb.AddForce(targetDirection * speed); })
            .AddTo(this);
        gameObject.OnTriggerEnter2DAsObservable()
            .Where(x => x.gameObject != owner.gameObject)
            .Subscribe(collider =>
            {
                // This runs before the IDamagable check, so walls count too. A modifier of 1.0
                // with a per-hit value of 0.1 becomes 1.1.
                buff.ImprovementSavableData.DamageModifier += buff.ImprovementSettings.DamageModifierPerHit;
                var damagable = collider.GetComponent<Communicate.IDamagable>();
                if (damagable == null)
                {
                    pool.Despawn(this);
                    return;
                }
                
                // The damage comes from the spawn argument, uses the fire colour and is tagged
                // with the ActiveItem source, with the owner set as the attacker.
                var damageData = new DamageData(damage, 0, 2, ColorStorage.Effects.Fire.Ui, transform.position, 
                        true, damagable, owner, StateReactionType.Default, Vector2.zero, true, damageSource: DamageSource.ActiveItem);

                
                damagable.DealDamage(damageData);
                
                pool.Despawn(this);
                
            })
            .AddTo(this);
    }

    public void OnDespawned()
    {
        targetDirection = Vector3.zero;
        rb.velocity = Vector2.zero;
        // Disposing cancels the pending two-second despawn when the projectile left early after a
        // hit. Setting it to null keeps a later despawn from disposing it again.
        lifeTimer?.Dispose();
        lifeTimer = null;
        owner = null;
        // Fades out the FMOD loop started in OnSpawned and releases the instance.
        flyingSound.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
        flyingSound.release();
    }

    public void OnSpawned(Vector3 position, Vector3 direction, PlayerStateBehaviour owner,
        float damage, float speed, FireTotemBuff buff)
    {
        transform.position = position;
        targetDirection = direction;
        this.speed = speed;
        this.damage = damage;

        audioSource.Play();

        this.owner = owner;

        this.buff =  buff;
        flyingSound = audioManager.Play(new FmodAudioData("SFX/FireTotemProjectile",
            transform));
        // This timer is held only in lifeTimer and not in a composite, so OnDespawned is what
        // cancels it.
        lifeTimer = Observable.Timer(TimeSpan.FromSeconds(lifeTime)).FirstOrDefault().Subscribe(_ =>
        {
            pool.Despawn(this);
        });
    }

    public class Pool : MyMonoPool<Vector3, Vector3, PlayerStateBehaviour, float, float, FireTotemBuff, TotemFire>
    {
        public override float DespawnTime { get; } = 0.1f;
    }
}
