/*
 * Keeps a ring of pooled fireballs orbiting the owning player and throws them at nearby enemies.
 * OnSpawned parents the axle to the owner, stores the settings and sets the wanted ball count to
 * 1. Three update streams then run together: one adds a ball each time the cooldown expires until
 * the list reaches count, one spins the axle, and one periodically searches around the player and
 * launches a ball at each new enemy. After any add or launch, UpdatePositions re-spaces the
 * remaining balls. OnDespawned returns the balls to the pool and resets this state for reuse.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MiscUtil;
using UniRx;
using UnityEngine;
using Zenject;

public class FireBallAxle : MonoBehaviour, IPoolable<Buffs.SpiritGuardian.Settings, GameObject, bool>
{
    private List<FireBall> fireBalls = new List<FireBall>();
    private GameObject owner;
    private float speed = 40;
    private List<EnemyStateBehaviour> targetEnemies = new List<EnemyStateBehaviour>();
    private int count = 0;

    private PlayerStateBehaviour player;
    private Buffs.SpiritGuardian.Settings settings;
    /// <summary>
    /// Splits a full turn evenly, e.g. 4 balls give 90 degrees; UpdatePositions never reads it with
    /// zero balls because its loop does not run then.
    /// </summary>
    private float stepAngle => 360f / fireBalls.Count;
    private float cooldown = 0;

    [Inject] private FireBall.Pool fireballPool;

    [Inject] private Managers.AudioManagerFmod audioManager;

    private void Start()
    {
        // The cooldown only counts down while a ball is missing, and a ball spawns on the same
        // frame the cooldown reaches zero or below.
        Observable.EveryUpdate()
            .Where(_ => fireBalls.Count < count && gameObject.activeInHierarchy)
            .Do(_ => Tick())
            .Where(_ => cooldown <= 0)
            .Subscribe(_ => SpawnBall())
            .AddTo(this);

        Observable.EveryUpdate().Where(_=>gameObject.activeInHierarchy).Subscribe(_ => { transform.Rotate(Vector3.forward * speed * Time.deltaTime); }).AddTo(this);

        // SearchInterval is read once, when Start builds this chain, so OnSpawned must already
        // have assigned settings and the owner's PlayerStateBehaviour; SearchRadius is read on
        // every search.
        Observable.Timer(TimeSpan.FromSeconds(1)).First().SelectManyLatest(_ => Observable.EveryUpdate())
            .ThrottleFirst(TimeSpan.FromSeconds(settings.SearchInterval))
            .Where(_ => gameObject.activeInHierarchy)
            .Select(_ =>
                Physics2D.OverlapCircleAll(player.transform.position, settings.SearchRadius,
                        LayerMask.GetMask("Enemy", "GhostEnemy")).Select(x =>
                    {
                        // Colliders without an EnemyStateBehaviour yield null here and are dropped
                        // by the next filter.
                        x.TryGetComponent<EnemyStateBehaviour>(out var b);
                        return b;
                    }).Where(e => e != null).ToList())
            .Where(enemyes => enemyes.Count > 0)
            .Subscribe(enemyes =>
            {
                foreach (var enemyStateBehaviour in enemyes)
                {
                    var damageData = player.StatsManagerPlayer.GetDamageData((ColorStorage.Effects.White),player.transform.position,
                        true, enemyStateBehaviour, StateReactionType.Default, default,Models.DamageSource.None );
                    // Replaces the computed damage with half the player's maximum health, e.g. a
                    // max of 100 gives 50.
                    damageData.Value = player.StatsManagerPlayer.Health.MaxValue.Value / 2;

                    // targetEnemies is cleared only in OnDespawned, so each enemy receives at most
                    // one ball per spawn of the axle.
                    if (fireBalls.Count > 0 && !targetEnemies.Contains(enemyStateBehaviour))
                    {
                        var item = fireBalls.First();
                        targetEnemies.Add(enemyStateBehaviour);
                        item.LaunchFireBall(enemyStateBehaviour.transform, settings.FlySpeed, damageData);
                        fireBalls.Remove(item);
                        UpdatePositions();
                    }
                }
            }).AddTo(this);
    }

    public void Tick()
    {
        if (cooldown > 0)
        {
            cooldown -= Time.deltaTime;
        }
    }

    private void SpawnBall()
    {
        fireBalls.Add(fireballPool.Spawn(transform.position, settings.SplashRadius, gameObject));
        UpdatePositions();
        cooldown = settings.Cooldown;
    }

    private void UpdatePositions()
    {
        for (int i = 0; i < fireBalls.Count; i++)
        {
            // Balls sit on a unit circle in local space, starting straight below the centre; with
            // 3 balls ball 1 is at 120 degrees, giving (0.866, 0.5).
            float angle = i * stepAngle * Mathf.Deg2Rad;
            float posX = Mathf.Sin(angle);
            float posY = -Mathf.Cos(angle);
            fireBalls[i].transform.localPosition = new Vector2(posX, posY);
        }
    }

    /// <summary>
    /// Adds one ball immediately, ignoring the cooldown; any further missing balls come from the
    /// update stream, one per cooldown.
    /// </summary>
    public void UpdateBalls(int count)
    {
        this.count = count;
        if (fireBalls.Count < count)
        {
            SpawnBall();
        }
    }

    public void OnDespawned()
    {
        targetEnemies.Clear();

        if (transform.childCount > 0)
        {
            transform.GetChild(0).localRotation = Quaternion.identity;
        }

        fireBalls.ForEach(x => fireballPool.Despawn(x));
        fireBalls.Clear();
        transform.rotation = Quaternion.identity;
        cooldown = 0;
        owner = null;
    }

    public void OnSpawned(Buffs.SpiritGuardian.Settings settings, GameObject owner, bool withSound)
    {
        count = 1;
        this.owner = owner;
        this.settings = settings;
        speed = settings.RotateSpeed;
        player = owner.GetComponent<PlayerStateBehaviour>();
        if (withSound)
        {
            audioManager.Play(
                new Models.FmodAudioData("SFX/AOE/QuardianSpirit/Spawn", player.transform,null));
        }

        // Parenting makes the ring follow the owner, and the zero local position centres it on the
        // owner.
        transform.parent = owner.transform;
        transform.localPosition = Vector3.zero;
    }

    public class Pool : Custom.MyMonoPool<
        Buffs.SpiritGuardian.Settings, GameObject,bool ,FireBallAxle>
    {
    }
}
