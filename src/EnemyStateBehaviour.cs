/*
 * Base for enemies: it picks the nearest valid target from colliders around it, hands out rewards
 * on death, and reports hits and kills to the attacking player and to global events. After
 * injection, Start sets the search radius from the active scene and caches the spawn points, the
 * NavMeshAgent and the attack layer. It then starts the death and target subscriptions.
 * targetDisposable holds only the target search, so SetAttackLayer can restart it alone.
 * disposable holds the death handler and timers, and the death handler clears both groups.
 */
using System;
using System.Collections;
using System.Linq;
using Architecture;
using InsaneScatterbrain.ScriptGraph;
using Managers;
using Models;
using TelraRix;
using TypeReferences;
using UniRx;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.SceneManagement;
using Zenject;


public abstract class EnemyStateBehaviour : StateBehaviour, IDisposable
{
    public readonly TransformReactiveProperty Target = new TransformReactiveProperty();

    [SerializeField] private Sprite[] flindersSprites;
    /// <summary>
    /// Radius used by the target search; Start raises it to 25 in the two boss scenes.
    /// </summary>
    private float overlapRadius = 10f;

    protected Transform[] spawnPoints;
    protected CameraManager cameraManager;
    protected LayerMask attackLayer;
    /// <summary>
    /// Holds only the target search subscription, so it can be cleared and restarted without
    /// touching the death handler.
    /// </summary>
    protected CompositeDisposable targetDisposable = new CompositeDisposable();
    protected CompositeDisposable disposable = new CompositeDisposable();
    public NavMeshAgent Agent;

    [SerializeField] protected bool autoSearchTarget = true;

    public State RetreatStateDefault;

    private GameManager gameManager;
    private UIManager uiManager;
    private SpawnPointsContainer spawnPointsContainer;
    private ScoreLoot.Pool scoreLootPool;
    private HealthLoot.Pool healthLootPool;
    private EnemyFlinders.Pool enemyFlindersPool;
    private EnemyBlood.Pool enemyBlood;
    private ArtifactItem.Factory artifactFactory;
    private PlayersManager playersManager;

    public bool HaveTarget => Target.Value != null;

    public Transform[] SpawnPoints => spawnPoints;
    public LayerMask AttackLayer => attackLayer;

    [Inject]
    private void Init(GameManager gameManager, CameraManager cameraManager, 
        UIManager uiManager, SpawnPointsContainer spawnPointsContainer,
        ScoreLoot.Pool scoreLootPool, HealthLoot.Pool healthLootPool,
        EnemyFlinders.Pool enemyFlindersPool, EnemyBlood.Pool enemyBlood,
        ArtifactItem.Factory artifactFactory,
        PlayersManager playersManager)
    {
        this.gameManager = gameManager;
        this.cameraManager = cameraManager;
        this.uiManager = uiManager;
        this.spawnPointsContainer = spawnPointsContainer;
        this.scoreLootPool = scoreLootPool;
        this.healthLootPool = healthLootPool;
        this.enemyFlindersPool = enemyFlindersPool;
        this.enemyBlood = enemyBlood;
        this.playersManager = playersManager;
        this.artifactFactory = artifactFactory;
    }
    
    protected override void Start()
    {
        // The swamp boss scene widens the search at once; the forest one does so after a
        // one-second delay.
        if (SceneManager.GetActiveScene().name == "SwampBossLocation")
            overlapRadius = 25f;

        if (SceneManager.GetActiveScene().name == "ForestBossLocation")
        {
            // Тайфун в начале босса какой то долгий
            Observable.Timer(TimeSpan.FromSeconds(1))
                .First()
                .Subscribe(_ =>
                {
                    overlapRadius = 25f;
                }).AddTo(disposable);
        }
            
        spawnPoints = spawnPointsContainer.SpawnPoints;
        
        Agent = GetComponent<NavMeshAgent>();
        attackLayer = LayerMask.GetMask("Player", "BatteringRam");
        
        base.Start();

        if (Agent != null)
        {
            // Stops the agent from rotating the transform or re-orienting it to the navmesh up
            // axis.
            Agent.updateRotation = false;
            Agent.updateUpAxis = false;
        }

        DeathHandle();
        TargetHandle();

        // In a test room the enemy is set to idle, then deactivated and reactivated one frame
        // later, which runs OnEnable and its idle reset again.
        if (MySceneManager.IsTestRoom(SceneManager.GetActiveScene()))
        {
            ConfigureStates();
            StateMachine.SetState(IdleStateDefault);
            gameObject.SetActive(false);
            Observable.TimerFrame(1)
                .First()
                .Subscribe(_ => gameObject.SetActive(true));
        }
    }

    public void EnableSearchTarget()
    {
        autoSearchTarget = true;
    }

    protected override FmodAudioData GetDamageAudio()
    {
        return new FmodAudioData("Actors/Enemies/Hitting", transform);
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        // Re-enabling a living enemy returns it to idle; one with health at 0 or below keeps its
        // current state.
        if (IdleStateDefault != null)
            if (StatsManager.Health.Value > 0)
                ChangeState(IdleStateDefault);
    }

    protected virtual void TargetHandle()
    {
        // Every 100 ms, while searching is on and the enemy is active and not dead, the nearest
        // collider on attackLayer within overlapRadius becomes the target if it is active, has a
        // StateBehaviour and is not this enemy. With colliders at 7 and 3 units, the one at 3 is
        // chosen. This search never clears Target, so an empty circle leaves the previous target
        // in place.
        Observable.Interval(TimeSpan.FromMilliseconds(100))
            .Where(_ => autoSearchTarget)
            .Where(_ => gameObject.activeInHierarchy && !(CurrentState.Value is DeathStateAI))
            .Select(_ => Physics2D.OverlapCircleAll(transform.position, overlapRadius, attackLayer))
            .Where(colliders => colliders.Length != 0)
            .Select(colliders => colliders.OrderBy(x => Vector3.Distance(transform.position, x.transform.position)).ToArray())
            .Select(colliders => colliders.First() != null ? colliders.First().transform : null)
            .Where(player => player != null && player.gameObject.activeInHierarchy)
            .Select(player => player.GetComponent<StateBehaviour>())
            .Where(player => player != null && player != this)
            .Subscribe(player => Target.Value = player.transform)
            .AddTo(targetDisposable);
    }
    
    protected override IEnumerator WaterHandling()
    {
        // Builds a DamageData with DamageSource.Water for this enemy and waits for Drown to finish
        // before the coroutine ends.
        var dd = new DamageData(9999, 0, 0, ColorStorage.Effects.White, transform.position, true, this, null, StateReactionType.Default, default(Vector2), true, null, DamageSource.Water);
        yield return StartCoroutine(Drown(dd));
    }

    private static readonly int Death = UnityEngine.Animator.StringToHash("Death");

    private void DeathHandle()
    {
        // Reacts only to the first switch into DeathStateAI, and only half a second after it.
        StateMachine.currentState
            .Where(x => x?.GetType() == typeof(DeathStateAI))
            .First()
            .Delay(TimeSpan.FromSeconds(.5))
            .Subscribe(_ =>
            {
                if (this is Drowner)
                {
                    Animator.SetBool(Death, true);
                }
          
                // Обычный враг убит - начислить очки опыта и сгенерировать награды
                if (this is not Rat)
                {
                    // Experience is 100 per enemy level, so a level 3 enemy gives 300.
                    uiManager.CurrentExperiencePoints.Value += (100 * StatsManager.Level.Value);
                    scoreLootPool.Spawn(transform);
                    // Integer Random.Range returns 0 to 99, so a chance of 25 drops heal loot on
                    // 25 of 100 rolls; the artifact roll works the same way.
                    if (UnityEngine.Random.Range(0, 100) < playersManager.Player.BlessingsManager.HealDropChence.Value)
                        healthLootPool.Spawn(transform);

                    if (UnityEngine.Random.Range(0, 100) < playersManager.Player.BlessingsManager.ArtifactFromMonsterChence.Value)
                    {
                        var artifact = artifactFactory.Create();
                        artifact.transform.SetParent(transform, false);
                        artifact.transform.localPosition = Vector3.zero;
                        // The artifact starts at the enemy's position and is pushed away from the
                        // player with an impulse of 2.5.
                        artifact.GetComponent<Rigidbody2D>().AddForce((transform.position - playersManager.Player.transform.position).normalized * 2.5f, ForceMode2D.Impulse);
                    }    
                }

                UiActorManager.SetHealthSliderVisibility(false);
                EffectManager.Dispose();
                var position = SpriteRenderer.transform.position;
                position.z = -1;
                SpriteRenderer.transform.position = position;
                // Clearing both groups stops the target search and any pending timers, such as the
                // forest radius timer; this handler has already passed First, so clearing it here
                // ends nothing it still needs.
                targetDisposable.Clear();
                disposable.Clear();
            }).AddTo(disposable);
    }

    public override DamageResponseData DealDamage(DamageData damageData)
    {
        var response = base.DealDamage(damageData);

        // Player-specific events are sent only when a player owns the damage; the weapon name
        // falls back to the bow when no melee weapon view is set.
        if (damageData.Owner is PlayerStateBehaviour player)
        {
            globalEventManager.OnEnemyPreHitEvent.OnNext(damageData);

            string weaponName = player.WeaponView != null ? player.WeaponView.Weapon.NameKey : player.BowView.Bow.NameKey;
            
            if (response.IsDamaged)
            {
                player.OnHit.OnNext(response);
                EventManager.SendPlayerHit(GetType().ToString(), weaponName, player.GetType().ToString(), damageData);
            }

            if (response.IsKilled)
            {
                player.OnKill.OnNext(response);
                EventManager.SendPlayerKill(GetType().ToString(), weaponName, player.GetType().ToString(), damageData);
            }       
        }

        // The died event is sent for any killer, not only a player.
        if (response.IsKilled)
            globalEventManager.OnEnemyDiedEvent.OnNext(damageData);

        return response;
    }

    public override bool IsChangingHealthAllowed(float value)
    {
        if (StateMachine?.currentState?.Value == null)
            return base.IsChangingHealthAllowed(value);
        // Health changes are refused while dead or in the state whose Id is Coming; with no
        // current state, only the base rule applies.
        return base.IsChangingHealthAllowed(value) && StateMachine.currentState.Value.GetType() != typeof(DeathStateAI) && StateMachine.currentState.Value.Id != "Coming";
    }

    public override string GetHitSoundPath() => "Actors/Enemies/Hitting";

    public void SetAttackLayer(LayerMask layer)
    {
        // Clearing first keeps a single search interval running after the layer changes.
        targetDisposable.Clear();
        attackLayer = layer;
        TargetHandle();
    }

    protected override void ShakeCamera(DamageResponseData response)
    {
        // Only a response that actually dealt damage shakes the camera; a null response is
        // ignored.
        if (response == null || !response.IsDamaged)
            return;
        cameraManager.Shake(cameraShakeParams.intensity, cameraShakeParams.time);
    }

    public void Dispose()
    {
        // Unlike Clear, disposing makes the UniRx groups dispose anything added to them later
        // right away.
        disposable?.Dispose();
        targetDisposable?.Dispose();
    }

    public void SetTargetableDamagable(bool value)
    {
        // One flag drives both targetability and damageability.
        IsTargetable = value;
        IsDamagable = value;
    }
}
