/*
 * MyMonoPool spawns the bubble with a position, a direction and an owner. OnSpawned stores them,
 * and OnDespawned clears them so that the push stops and the owner check resets. Start subscribes
 * once for the object's whole life. On every physics step it pushes the bubble along the
 * direction. Any trigger contact that is not the owner, while the object is active, ends in a
 * despawn, with damage dealt first if the collider is IDamagable.
 */
using System;
using Communicate;
using Custom;
using Managers;
using Models;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using Zenject;

/// <summary>The bubble a Ghost shoots (ShootGhostBubble): it flies from where it is spawned along the given direction, hurts
/// the first damagable it touches other than its owner and bursts on anything else; the pool takes it back after LifeTime.</summary>
public class GhostBubble : MonoBehaviour, IPoolable<Vector3, Vector3, GameObject>
{
    public const float LifeTime = 2;

    [SerializeField] private float speed = 45;
    private readonly (float, float) cameraShakeParams = (3, 0.2f);
    private StatsManager statsManager;
    private Pool pool;
    private Rigidbody2D rb;
    private GameObject owner;
    private Vector3 targetDirection;

    [Inject]
    private void Init(StatsManager statsManager, Pool pool)
    {
        this.statsManager = statsManager;
        this.pool = pool;
    }

    private void Awake()
    {
        rb = GetComponent<Rigidbody2D>();
    }

    private void Start()
    {
        // A zero direction means the bubble is not in flight, so no force is added. AddForce on
        // every fixed step keeps accelerating the body instead of setting a fixed speed.
        Observable.EveryFixedUpdate().Where(_ => targetDirection != Vector3.zero)
            .Subscribe(_ => rb.AddForce(targetDirection * speed))
            .AddTo(this);

        gameObject.OnTriggerEnter2DAsObservable()
            .Where(x => x.gameObject != owner)
            .Where(_ => gameObject.activeInHierarchy)
            .Subscribe(collider =>
            {
                var damagable = collider.GetComponent<IDamagable>();
                if (damagable != null)
                {
                    var damageData = statsManager.GetDamageData(ColorStorage.Effects.White,
                        transform.position, true, damagable, StateReactionType.Default);
                    damageData.Owner = null;
                    damagable.DealDamage(damageData);
                    // Only a player that is hit also gets the camera shake.
                    if (damagable is PlayerStateBehaviour player)
                        player.OnCameraShake.OnNext(cameraShakeParams);
                }

                pool.Despawn(this);
            }).AddTo(this);
    }

    public void OnSpawned(Vector3 position, Vector3 direction, GameObject owner)
    {
        transform.position = position;
        targetDirection = direction;
        this.owner = owner;
    }

    public void OnDespawned()
    {
        // Resetting the direction halts the physics-step push. Zeroing the velocity keeps a reused
        // bubble from carrying its old motion into its next spawn.
        targetDirection = Vector3.zero;
        owner = null;
        if (rb != null)
            rb.velocity = Vector2.zero;
    }

    public class Pool : MyMonoPool<Vector3, Vector3, GameObject, GhostBubble>
    {
        public override float LifeTime { get; } = GhostBubble.LifeTime;
    }
}
