/*
 * A pooled arrow for the auto-bow ultimate that flies to a fixed point. OnSpawned sets the start
 * position, target, speed and optional splash, plays a shoot sound and turns the first child to
 * face the flight direction. A fixed-update stream created in Start drives the Rigidbody2D while a
 * direction is set. When the arrow gets near the target, the stream returns it to the pool and,
 * for splash arrows, damages what lies in the splash radius. OnDespawned clears the direction,
 * which leaves the stream idle until the next spawn, and raises OnArrowDespawned.
 */
using System;
using System.Linq;
using Communicate;
using Custom;
using Managers;
using Models;
using UniRx;
using UnityEngine;
using Zenject;
using ScrObj.PlayerEquipments.DamagingEquipments;


public class AutoBowArrow : MonoBehaviour, IPoolable<Vector2, Vector2, AutoBowUltimate, PlayerStateBehaviour, bool>
{
    [SerializeField] private SimpleArrowParticles arrowParticles;
    private Vector2 target;
    private Vector2 direction;
    private Rigidbody2D rb;
    private AudioContainer audioContainer;
    private AutoBowUltimate autoBowUltimate;
    private float speed;
    /// <summary>
    /// Arrival threshold in world units: the arrow counts as landed once its Rigidbody2D position
    /// is within 0.4 of target.
    /// </summary>
    private float closestDistance = .4f;
    private AudioManagerFmod audioManager;
    private Pool pool;
    private Transform gfx;
    private PlayerStateBehaviour player;

    private DamageData damageData;
    private SplashRadius.Pool splashPool;
    private SplashRadius splash;
    private bool needSplash;
    public Subject<Unit> OnArrowDespawned = new();


    /// <summary>
    /// Called by Zenject when the arrow is created; gfx depends on a child named "GFX".
    /// </summary>
    [Inject]
    private void Init(AudioManagerFmod audioManager, Pool pool, SplashRadius.Pool splashPool)
    {
        rb = GetComponent<Rigidbody2D>();
        audioContainer = GetComponentInChildren<AudioContainer>();
        this.audioManager = audioManager;
        this.splashPool = splashPool;
        this.pool = pool;
        gfx = transform.Find("GFX");
    }

    private void Start()
    {
        // The subscription is tied to the GameObject with AddTo(this), so it outlives each pool
        // cycle and serves every spawn. The zero-direction filter keeps a despawned arrow still.
        // Velocity is set again on each fixed step, so the arrow holds its straight path.
        Observable.EveryFixedUpdate()
            .Where(_ => direction != Vector2.zero)
            .Do(_ => rb.velocity = direction * speed)
            .Where(_ => Vector2.Distance(rb.position, target) <= closestDistance)
            .Subscribe(_ =>
            {
                arrowParticles.Stop();
                // Despawning comes first; OnDespawned resets only direction and rotations, so the
                // splash code below can still use the stored ultimate, player and position.
                pool.Despawn(this);
                if (needSplash)
                {
                    // The splash is centred on target rather than on the arrow, so an arrow that
                    // stops up to 0.4 short still hits the intended area.
                    var enemies = Physics2D
                        .OverlapCircleAll(target, autoBowUltimate.ArrowSplashRadius,
                            LayerMask.GetMask("Enemy", "GhostEnemy"))
                        .Select(collider => collider.GetComponent<IDamagable>()).Where(x => x != null)
                        .ToArray();
                    foreach (IDamagable enemy in enemies)
                    {
                        DamageData dd = autoBowUltimate
                            .GetDamageData(ColorStorage.Effects.White,
                                transform.position,
                                true,
                                enemy, DamageSource.Ultimate);
                        // Knockback points from the arrow to the enemy, plus one unit along the
                        // GFX child's negative right axis, and is then normalized.
                        dd.AttackDirection = (enemy.GameObject.transform.position -
                                              transform.position + gfx.transform.right * -1);
                        dd.AttackDirection = dd.AttackDirection.normalized;
                        // Each enemy's damage response is forwarded to the player's OnSpecialHit
                        // stream.
                        player.OnSpecialHit.OnNext(enemy.DealDamage(dd));
                    }

                    audioManager.Play(new FmodAudioData(
                        "Actors/Players/Classes/Recruit/HitGround",
                        transform));
                    // splash was taken from the pool in OnSpawned, which runs only when needSplash
                    // is true.
                    splash.ShowSplash();
                }
            }).AddTo(this);
    }

    public void OnDespawned()
    {
        direction = Vector2.zero;
        transform.GetChild(0).localRotation = Quaternion.identity;
        transform.rotation = Quaternion.identity;
        OnArrowDespawned.OnNext(Unit.Default);
    }

    /// <summary>
    /// direction is normalized. If target equals position it becomes zero, and the stream then
    /// never moves the arrow or detects a landing.
    /// </summary>
    public void OnSpawned(Vector2 position, Vector2 target, AutoBowUltimate ultimate, PlayerStateBehaviour player,
        bool needSplash = false)
    {
        transform.position = position;
        this.target = target;
        this.player = player;
        autoBowUltimate = ultimate;
        direction = (target - position).normalized;
        speed = ultimate.ArrowSpeed;
        this.needSplash = needSplash;
        if (needSplash)
        {
            // The splash is given twice ArrowSplashRadius; for example, a radius of 1.5 passes 3.
            splash = splashPool.Spawn(target, ultimate.ArrowSplashRadius * 2f, ultimate.RadiusColor);
        }

        audioManager.Play(
            new FmodAudioData("Actors/Players/Classes/Recruit/Shoot",
                transform));

        // Example: direction (0, 1) gives atan2 = 90°, so the first child rotates 90° about Z.
        var angle = Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg;
        transform.GetChild(0).localRotation = Quaternion.AngleAxis(angle, Vector3.forward);
    }

    public class Pool : MyMonoPool<Vector2, Vector2, AutoBowUltimate, PlayerStateBehaviour, bool, AutoBowArrow>
    {
    }
}
