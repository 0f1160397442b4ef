/*
 * Drives a boss enemy through a two-phase state machine of follow, prepare, attack, shockwave,
 * retreat, escape and scream states built on EnemyStateBehaviour. Zenject supplies pools and
 * factories through Init. Start reads the aura child, then the Configure coroutine builds the
 * states, wires UniRx subscriptions on health and on the current state, and registers transitions
 * before entering IdleState. Health falling to half switches phase from 0 to 1, which makes the
 * running follow the default state and decides which transitions can fire. The fields phase and
 * escapeCounter are written by subscriptions and read by transition predicates.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Architecture;
using Cinemachine;
using Custom;
using Factories;
using Managers;
using Models;
using Projectiles;
using UniRx;
using UnityEngine;
using Zenject;
using Random = UnityEngine.Random;

public sealed class Bear : EnemyStateBehaviour
{
    public IdleStateAI IdleState { get; private set; }
    public FollowStateAI FollowState { get; private set; }
    public PrepareStateAI PrepareState { get; private set; }
    public PrepareStateAI PrepareUpState { get; private set; }
    public AttackStateAI AttackState { get; private set; }
    public AttackStateAI AttackUpState { get; private set; }
    public RetreatStateAI RetreatState { get; private set; }
    public AdditionalStateAI ShakeFarState { get; private set; }
    public AdditionalStateAI ShakeCloseState { get; private set; }
    public DeathStateAI DeathState { get; private set; }
    public BearPhaseStateAI PhaseState { get; private set; }
    public FollowStateAI FollowRunState { get; private set; }
    public AttackStateAI AttackRunState { get; private set; }
    public FollowStateAI EscapeState { get; private set; }
    public RetreatStateAI AfterDamageState { get; private set; }
    public DamageState DamageStayState { get; private set; }

    #region RUN STATE
    [SerializeField] private float audioStepFollowRunState = 0.6f;
    [SerializeField] private float durationAttackRunState = 0.35f;
    [SerializeField] private float attackPointOffsetAttackRunState = 8;

    [SerializeField] private float audioStepEscapeState = 0.3f;
    [SerializeField] private int accelerationEscapeState = 3;

    /// <summary>
    /// Multiplies StatsManager.Speed for FollowRunState and EscapeState, so a base speed of 4
    /// becomes 10 while running.
    /// </summary>
    private readonly float runStateSpeedMultiplier = 2.5f;

    #endregion

    #region FOLLOW AND PREPARE STATE

    [SerializeField] private float audioStepFollowState = 0.5f;
    [SerializeField] private float durationPrepareState = 0.4f;
    [SerializeField] private float durationPrepareUpState = 0.7f;
    [SerializeField] private float durationAttackState = 0.35f;
    [SerializeField] private float attackPointOffsetAttackState = 8;
    [SerializeField] private float durationAttackUpState = 0.2f;

    #endregion

    #region RETREAT AND AFTER_DAMAGE STATE

    [SerializeField] private float audioStepRetreatState = 0.6f;
    [SerializeField] private int speedRetreatState = 4;
    [SerializeField] private float audioStepAfterDamageState = 0.3f;
    [SerializeField] private int speedOffsetAfterDamageState = 4;
    [SerializeField] private float durationAfterDamageState = 0.6f;
    [SerializeField] private float durationDamageState = 0.3f;

    #endregion

    #region PHASE STATE

    [SerializeField] private float durationPhaseState = 1.7f;

    #endregion

    [SerializeField] private float startDelay = 1.5f;
    [SerializeField] private Transform bearShockwavePoint;
    [SerializeField] private List<EnemyStateBehaviour> enemiesToSpawn;
    [SerializeField] private int enemiesCount;
    [SerializeField] private float followAcceleration;
    [SerializeField] private float prepareStateStopDistance;
    [SerializeField] private float attackForce;
    [SerializeField] private float attackRunForce;
    [SerializeField] private float audioStepIdleState;
    [SerializeField] private float shockWaveFarDistance = 4;
    [SerializeField] private float shakeCloseEarthSplashRadius = 2;
    [SerializeField] private int forceAttackUpState;

    [SerializeField] private float damage = 20;
    [SerializeField] private float stunForce = 1f;
    [SerializeField] private float stunDuration = 2f;

    /// <summary>
    /// Number of FollowRunState entries needed before AfterDamageState may branch to EscapeState in
    /// phase 1.
    /// </summary>
    private const int maxEscapeCounter = 3;
    /// <summary>
    /// Incremented on every entry into FollowRunState and reset to 0 whenever PhaseState is
    /// entered, except on its first entry.
    /// </summary>
    private int escapeCounter;
    /// <summary>
    /// Holds 0 until health first drops to half or below, then 1. Most transition predicates test
    /// it to pick between the walking and the running branches.
    /// </summary>
    private IntReactiveProperty phase = new IntReactiveProperty();
    private SpriteRenderer auraSpriteRenderer;
    private Animator auraAnimator;
    private IEnumerable<LocationExit> exitPrefabs;
    private CinemachineTargetGroup targetGroup;

    private MapGraphManager mapGraphManager;
    private PlayersManager playersManager;
    private HealthLoot.Pool healthPool;
    private BearShockwave.Pool shockwavePool;
    private GameObjectFactory gameObjectFactory;
    private PlayerStateBehaviour player;
    private Teleport teleport;
    private EffectFactory effectFactory;
    private EnemyFactory enemyFactory;
    private SpawnPointsContainer spawnPointsContainer;
    private GameManager gameManager;
    private Actors.Enemies.Bosses.BearFXDirected.Pool directedVFXPool;
    private Actors.Enemies.Bosses.BearFXRadial.Pool radialVFXPool;
    private EarthSplash.Pool earthSplashPool;
    private ArtifactItem.Factory artifactFactory;

    /// <summary>
    /// Players already damaged by DealDamage. A player is added only when the hit actually damaged
    /// them, so each one is hit at most once while listed.
    /// </summary>
    private readonly List<PlayerStateBehaviour> wasHit = new List<PlayerStateBehaviour>();
    protected override bool canWaterInteraction => false;

    [Inject]
    private void Init(ArtifactItem.Factory artifactFactory, MapGraphManager mapGraphManager,
        PlayersManager playersManager, HealthLoot.Pool healthPool, BearShockwave.Pool shockwavePool, Teleport teleport,
        GameObjectFactory gameObjectFactory, EffectFactory effectFactory, EnemyFactory enemyFactory,
        SpawnPointsContainer spawnPointsContainer, EarthSplash.Pool earthSplashPool, GameManager gameManager,
        Actors.Enemies.Bosses.BearFXDirected.Pool directedVFXPool, 
        Actors.Enemies.Bosses.BearFXRadial.Pool radialVFXPool)
    {
        this.artifactFactory = artifactFactory;
        this.mapGraphManager = mapGraphManager;
        this.playersManager = playersManager;
        // The player is read from PlayersManager once, at injection time, and is not refreshed
        // afterwards.
        player = playersManager.Player;
        this.healthPool = healthPool;
        this.shockwavePool = shockwavePool;
        this.teleport = teleport;
        this.gameObjectFactory = gameObjectFactory;
        this.effectFactory = effectFactory;
        this.enemyFactory = enemyFactory;
        this.spawnPointsContainer = spawnPointsContainer;
        this.earthSplashPool = earthSplashPool;
        this.gameManager = gameManager;
        this.directedVFXPool = directedVFXPool;
        this.radialVFXPool = radialVFXPool;
    }

    protected override void Start()
    {
        // The "GFX 2" child holds the aura sprite and animator. Both must be read before
        // ConfigureStates, because PhaseState receives them when it is constructed.
        var gfx2 = transform.Find("GFX 2");
        auraSpriteRenderer = gfx2.GetComponent<SpriteRenderer>();
        auraAnimator = gfx2.GetComponent<Animator>();

        // Unity runs a started coroutine synchronously up to its first yield. The states and
        // defaults built in Configure therefore exist before base.Start runs.
        ConfigureStates();

        StartCoroutine(GetExitPrefabs());

        targetGroup = FindObjectOfType<CinemachineTargetGroup>();

        base.Start();
    }

    public override void ConfigureStates()
    {
        StartCoroutine(Configure());
    }

    public override string GetVoiceSoundPath()
    {
        return "Actors/Enemies/Bear/Damage";
    }

    protected override bool IsChangeStateAllowed(State state)
    {
        // Knockback is rejected before any other check, so no combination of the later conditions
        // can let it through.
        if (state.GetType() == typeof(States.General.KnockbackState)) return false;

        // Since && binds tighter than ||, this reads as (base allows it and the state is not
        // DamageState) or the bear is currently in RetreatState. While retreating, any state is
        // allowed, including DamageState.
        return base.IsChangeStateAllowed(state) &&
               state.GetType() != typeof(DamageState) || CurrentState.Value == RetreatState;
    }

    public override bool IsChangingHealthAllowed(float value)
    {
        // A disabled component refuses every health change, whatever the base rule says.
        return base.IsChangingHealthAllowed(value) && enabled;
    }

    private IEnumerator GetExitPrefabs()
    {
        // The exits are read from MapGraphManager one second after Start. They stay hidden until
        // the health subscription enables them again on death.
        yield return new WaitForSeconds(1);

        exitPrefabs = mapGraphManager.ExitPrefabs;

        exitPrefabs.ForEach(x => x.gameObject.SetActive(false));
    }

    private void DealDamage(PlayerStateBehaviour player)
    {
        if (!wasHit.Contains(player))
        {
            // The hit uses the serialized damage, the bear's position as source, and white as the
            // colour.
            var dmg = new DamageData(damage, 0, 0, Color.white, transform.position, true);
            // Math.Round rounds halves to even by default: 20.4 becomes 20, 20.5 becomes 20, and
            // 21.5 becomes 22.
            dmg.Value = (float) Math.Round(dmg.Value);

            if (player.DealDamage(dmg).IsDamaged)
            {
                // The stun is applied only when DealDamage reports real damage, which is also the
                // only case where the player is recorded in wasHit.
                player.GetBehaviorManager().Stun(transform, stunForce, stunDuration);
                wasHit.Add(player);
            }
        }
    }

    private IEnumerator Configure()
    {
        // Idle plays its step sound on the audioStepIdleState interval. The interval is read
        // through a lambda, so inspector changes take effect at run time.
        IdleState = new IdleStateAI(this, null, () => audioStepIdleState, "Idle", null, null, true);

        FollowState = new FollowStateAI(this, new FmodAudioData("Actors/Enemies/Bear/Step", transform, null, 0f, true, true),
            () => audioStepFollowState, () => followAcceleration, "Walking", null, null, null, null, null);

        PrepareState = new PrepareStateAI(this, new FmodAudioData("Actors/Enemies/Bear/Prepare", transform, null, 0f, true, true),
            () => prepareStateStopDistance, durationPrepareState, "Prepare", null, false, null);

        // The stop distance here is redrawn on each read, between 1 and 1.3 units, instead of
        // using prepareStateStopDistance.
        PrepareUpState = new PrepareStateAI(this, new FmodAudioData("Actors/Enemies/Bear/PrepareUp", transform, null, 0f, true, true),
            () => Random.Range(1f, 1.3f), durationPrepareUpState, "Prepare2", null, false, null);

        // The lunge reuses the direction PrepareState stored last, so it keeps the aim taken
        // during preparation even if the target has moved since.
        AttackState = new AttackStateAI(this, null, new FmodAudioData("Actors/Enemies/Bear/Attack", transform, null, 0f, true, true),
            () => PrepareState.LastDirection, attackForce, durationAttackState,
            "Attack", null, attackPointOffsetAttackState, ForceMode2D.Impulse, 0f, false, true, null);

        // Unlike AttackState, this attack aims at the target's current position each time the
        // direction is requested, with a fixed attack point offset of 11.
        AttackUpState = new AttackStateAI(this, null, new FmodAudioData("Actors/Enemies/Bear/AttackUp", transform, null, 0f, true, true),
            () => (Target.Value.position - transform.position).normalized, forceAttackUpState, durationAttackUpState,
            "Attack2", null, 11f, ForceMode2D.Impulse, 0f, false, true, null);

        // Retreat runs at a quarter of the current speed (speedRetreatState 4), so speed 8 gives
        // 2. Its duration is a fresh random value between 0.5 and 1.5 seconds.
        RetreatState = new RetreatStateAI(this, new FmodAudioData("Actors/Enemies/Bear/Step", transform, null, 0f, true, true), () => audioStepRetreatState,
            () => StatsManager.Speed.Value / speedRetreatState, () => Random.Range(0.5f, 1.5f),
            "Retreat", true, null, null);

        // Same retreat behaviour, but with a fixed 0.6 second duration and its own step interval.
        AfterDamageState = new RetreatStateAI(this, new FmodAudioData("Actors/Enemies/Bear/Step", transform, null, 0f, true, true),
            () => audioStepAfterDamageState,
            () => StatsManager.Speed.Value / speedOffsetAfterDamageState, () => durationAfterDamageState,
            "Retreat2", true, "Retreat", null);

        ShakeFarState = new AdditionalStateAI(this, new FmodAudioData("Actors/Enemies/Bear/Shake", transform, null, 0f, true, true),
            0.5f, "Additional2", null, null, false, null);

        ShakeCloseState = new AdditionalStateAI(this, new FmodAudioData("Actors/Enemies/Bear/Shake", transform, null, 0f, true, true),
            0.5f, "Additional3", null, "Additional2", false, null);

        DamageStayState = new DamageState(this, new FmodAudioData("Actors/Enemies/Hitting", transform, null, 0f, true, true), new FmodAudioData("Actors/Enemies/Bear/Damage", transform, null, 0f, true, true),
            durationDamageState,
            "Damage", null, null);

        DeathState = new DeathStateAI(this, new FmodAudioData("Actors/Enemies/Bear/Death", transform, null, 0f, true, true), "Death", null);
        // PhaseState receives the aura sprite and animator plus the enemy factory, spawn list and
        // count. Its condition lambda always returns true.
        PhaseState = new BearPhaseStateAI(this, Animator, auraAnimator, AudioManagerFmod, ResourcesManager, playersManager, auraSpriteRenderer,
            new FmodAudioData("Actors/Enemies/Bear/Cry", transform, null, 0f, true, true), effectFactory, enemyFactory, enemiesToSpawn,
            spawnPointsContainer, enemiesCount, durationPhaseState, () => true,
            "Additional", null, null);

        FollowRunState = new FollowStateAI(this, new FmodAudioData("Actors/Enemies/Bear/Step", transform, null, 0f, true, true),
            () => audioStepFollowRunState, () => followAcceleration,
            "Walking2", null, () => StatsManager.Speed.Value * runStateSpeedMultiplier, null, null, null);
        
        AttackRunState = new AttackStateAI(this, null, new FmodAudioData("Actors/Enemies/Bear/Attack", transform, null, 0f, true, true), () => PrepareState.LastDirection,
            attackRunForce, durationAttackRunState, "Attack3", "Attack", 
            attackPointOffsetAttackRunState, ForceMode2D.Impulse, 0f, false, true, null);

        // The escape destination is a random element of spawnPoints. Random.Range with int
        // arguments excludes the upper bound, so every index stays valid.
        EscapeState = new FollowStateAI(this, new FmodAudioData("Actors/Enemies/Bear/Step", transform, null, 0f, true, true), () => audioStepEscapeState,
            () => accelerationEscapeState, "Walking3", () => spawnPoints[Random.Range(0, spawnPoints.Length)],
            () => StatsManager.Speed.Value * runStateSpeedMultiplier, null, null, "Walking2");

        // These defaults are read elsewhere in the base behaviour. StateDefault changes to
        // FollowRunState once phase 1 begins.
        StateDefault = FollowState;
        DamageStateDefault = DamageStayState;
        RetreatStateDefault = RetreatState;
        IdleStateDefault = IdleState;

        // A frame passes before the subscriptions are made.
        yield return null;

        // Skip(1) drops the value the property reports on subscription, and Take(1) makes this
        // fire once. With max health 100, the first change to 50 or less enters phase 1 and plays
        // PhaseState.
        StatsManager.Health.ObservableValue
            .Skip(1)
            .Where(health => health <= StatsManager.Health.MaxValue.Value / 2)
            .Take(1)
            .Subscribe(_ =>
            {
                phase.Value = 1;
                StateDefault = FollowRunState;
                cameraManager.Shake(2f,1f);
                this.StateMachine.SetState(PhaseState);
            }).AddTo(this);

        CurrentState
            .Where(x => x == ShakeFarState)
            .Subscribe(stateManagers =>
            {
                cameraManager.Shake(3f,1f);
                // The far shockwave starts at bearShockwavePoint and travels toward the target's
                // position at the moment ShakeFarState is entered.
                shockwavePool.Spawn(bearShockwavePoint.position, Target.Value.position, gameObject, ShockWaveType.Far);

            }).AddTo(this);

        CurrentState
            .Where(x => x == ShakeCloseState)
            .Subscribe(x =>
            {
                cameraManager.Shake(3f,1f);
                // The close shockwave starts from the bear's own position instead of the shockwave
                // point.
                shockwavePool.Spawn(transform.position, Target.Value.position, gameObject, ShockWaveType.Close);
            }).AddTo(this);
        CurrentState
            .Where(x => x == PrepareUpState)
            .Subscribe(x =>
            {
                // With shockWaveFarDistance 4, a target 5 units away gets the directed effect
                // aimed at it, while one 3 units away gets the radial effect.
                if (Vector2.Distance(transform.position, Target.Value.position) >= shockWaveFarDistance)
                {
                    directedVFXPool.Spawn(transform.position, (Target.Value.transform.position - transform.position).normalized, null);
                }
                else
                {
                    radialVFXPool.Spawn(transform.position, null);
                }
            })
            .AddTo(this);
        //Тикает счетчик убегания
        CurrentState
            .Where(x => x == FollowRunState)
            .Subscribe(a => escapeCounter++)
            .AddTo(this);
        //После кричания escape
        CurrentState
            .Where(x => x == PhaseState)
            .Skip(1)
            .Subscribe(a => escapeCounter = 0)
            .AddTo(this);
        //Всякий сдох
        CurrentState
            .Where(x => x == DeathState)
            .Delay(TimeSpan.FromSeconds(1))
            .SelectManyLatest(_ => Observable.Timer(TimeSpan.FromMilliseconds(500))
                .RepeatSafe()
                .Take(3))
            .Subscribe(_ => targetGroup.RemoveMember(transform))
            .AddTo(this);

        // On each EscapeState entry the aura plays Walking2 and flickers for 500 ms, then its
        // alpha is set to 0.
        CurrentState
            .Where(x => x == EscapeState)
            .Do(_ => auraAnimator.Play("Walking2"))
            .Select(_ => Time.time)
            .SelectMany(startTime =>
                Observable.EveryUpdate()
                    .Select(_ => startTime)
                    .Take(TimeSpan.FromMilliseconds(500))
                    .DoOnCompleted(() => auraSpriteRenderer.color = new Color(auraSpriteRenderer.color.r, auraSpriteRenderer.color.g, auraSpriteRenderer.color.b, 0)))
            .Subscribe(startTime =>
            {
                // Alpha runs from 0 to 2/3. At the start, sin(0) gives (0+1)/3 = 1/3, and the peak
                // is (1+1)/3.
                var a = (Mathf.Sin((Time.time - startTime) * 10) + 1) / 3;
                auraSpriteRenderer.color = new Color(auraSpriteRenderer.color.r, auraSpriteRenderer.color.g, auraSpriteRenderer.color.b, a);
                // Copies the main animator's x scale onto the aura so it faces the same way as the
                // body.
                auraAnimator.transform.localScale = new Vector3(Animator.transform.localScale.x, auraAnimator.transform.localScale.y, auraAnimator.transform.localScale.z);
            }).AddTo(this);

        // Skip(1) again ignores the initial value. The 100 ms delay comes before the music change,
        // exit activation and the switch to DeathState.
        StatsManager.Health.ObservableValue
            .Skip(1)
            .Where(health => health <= 0)
            .Delay(TimeSpan.FromMilliseconds(100))
            .Subscribe(a =>
            {
                AudioManagerFmod.ChangeMusicState("Battle_end");

                exitPrefabs.ForEach(x => x.gameObject.SetActive(true));

                StateMachine.SetState(DeathState);
            
            }).AddTo(this);

        // Pairwise compares each health value with the previous one. Only decreases taken outside
        // RetreatState emit true, and ShareReplay(1) lets both subscribers below share that one
        // stream.
        var special = StatsManager.Health.ObservableValue
            .Pairwise()
            .Where(health => health.Current < health.Previous)
            .WithLatestFrom(CurrentState, (health, state) => state)
            .Where(state => state != RetreatState)
            .SelectTo(true)
            .ShareReplay(1);
    
        special.Subscribe(_ =>
            {
                DamageStayState.PlayAudio();
            })
            .AddTo(this);
        
        // Every hit emits true at once and false 300 ms later, so the damage colour material is
        // inserted and then removed. Two hits 100 ms apart lead to two removals.
        Observable.Merge(special, special.SelectTo(false).Delay(TimeSpan.FromMilliseconds(300)))
            .Subscribe(isInsertColor =>
            {
                if (isInsertColor)
                {
                    DamageStateDefault.InsertColorMaterial(SpriteRenderer);
                }
                else
                {
                    DamageStateDefault.RemoveColorMaterial(SpriteRenderer);
                }
            })
            .AddTo(this);

        // A second frame passes before the transitions are registered and Idle is entered.
        yield return null;

        // With startDelay 1.5, Idle hands over to FollowState 1.5 seconds after it started, but
        // only in phase 0 and only with a target set.
        AddTransition(IdleState, FollowState, () => Time.time > IdleState.StartTime + startDelay && phase.Value == 0 && 
                                                    Target.Value != null);
        AddTransition(FollowState, PrepareState, () =>
        {
            // remainingDistance is read only while the agent is on the NavMesh, and only when a
            // path exists.
            if (!Agent.isOnNavMesh) return false;
            if (FollowState.HasPath || FollowRunState.HasPath)
            {
                if (Agent.remainingDistance <= PrepareState.CurrentStopDistance)
                    return phase.Value == 0;
            }

            return false;
        });
        AddTransition(PrepareState, AttackState, () => !PrepareState.IsPerforming && phase.Value == 0);
        AddTransition(AttackState, RetreatState, () => !AttackState.IsPerforming);
        AddTransition(PrepareUpState, AttackUpState, () => !PrepareUpState.IsPerforming);
        // Off the NavMesh this predicate and the ShakeCloseState one both return true. On the
        // mesh, the distance splits them at shockWaveFarDistance: 4 or more goes far, less goes
        // close.
        AddTransition(AttackUpState, ShakeFarState, () => Agent.isOnNavMesh ?
            !AttackUpState.IsPerforming && Vector2.Distance(transform.position, Target.Value.position) >= shockWaveFarDistance : true);
        AddTransition(AttackUpState, ShakeCloseState, () => Agent.isOnNavMesh ? !AttackUpState.IsPerforming && Vector2.Distance(transform.position, Target.Value.position) < shockWaveFarDistance : true);
        AddTransition(ShakeFarState, AfterDamageState, () => !ShakeFarState.IsPerforming);
        AddTransition(ShakeCloseState, AfterDamageState, () => !ShakeCloseState.IsPerforming);
        AddTransition(RetreatState, FollowState, () => !RetreatState.IsPerforming && phase.Value == 0);
        AddTransition(AfterDamageState, FollowState, () => !AfterDamageState.IsPerforming && phase.Value == 0);
        AddTransition(PhaseState, AttackUpState, () => !PhaseState.IsPerforming); //переход после криков
        // Unlike the next transition, this one does not wait for AfterDamageState to finish. In
        // phase 1, after three runs, it can leave for EscapeState at once.
        AddTransition(AfterDamageState, EscapeState, () => escapeCounter >= maxEscapeCounter && phase.Value == 1);
        AddTransition(AfterDamageState, FollowRunState, () => !AfterDamageState.IsPerforming && phase.Value == 1);
        // This predicate can succeed only in phase 0. The next one handles phase 1 and also checks
        // that the current state's Id is "Walking2".
        AddTransition(FollowRunState, PrepareState, () =>
        {
            if (!Agent.isOnNavMesh) return false;
            if (FollowState.HasPath || FollowRunState.HasPath)
            {
                if (Agent.remainingDistance <= PrepareState.CurrentStopDistance)
                    return phase.Value == 0;
            }

            return false;
        });
        AddTransition(FollowRunState, PrepareState, () => Agent.isOnNavMesh ? FollowRunState.HasPath
                                                                              && Agent.remainingDistance <= PrepareState.CurrentStopDistance
                                                                              && StateMachine.currentState.Value.Id == "Walking2"
                                                                              && phase.Value == 1 : false);
        AddTransition(PrepareState,AttackRunState, () => !PrepareState.IsPerforming && phase.Value == 1);
        // Reaching the escape point triggers another scream. Since only the first PhaseState entry
        // is skipped, this entry resets escapeCounter.
        AddTransition(EscapeState, PhaseState, () => EscapeState.IsTargetReached);
        AddTransition(RetreatState, FollowRunState, () => !RetreatState.IsPerforming && phase.Value == 1);
        // In phase 0, a path of shockWaveFarDistance or more left picks either a run or the upward
        // attack.
        AddRandomTransition(FollowState, new State[] { FollowRunState, PrepareUpState }, () =>
            Agent.isOnNavMesh ? FollowState.HasPath && Agent.remainingDistance >= shockWaveFarDistance
             && StateMachine.currentState.Value.Id == "Walking"
              && phase.Value == 0 : false);
        AddRandomTransition(AttackRunState, new State[] { PrepareUpState, AfterDamageState }, () => !AttackRunState.IsPerforming);
        // After a damage stagger finishes, the bear goes on to either the upward attack or the
        // after-damage retreat.
        AddRandomTransition(DamageStayState, new State[] { PrepareUpState, AfterDamageState }, () => !DamageStayState.IsPerforming);

        StateMachine.SetState(IdleState);
    }

    /// <summary>
    /// Left empty, so calls to TargetHandle do nothing for the bear.
    /// </summary>
    protected override void TargetHandle()
    {
    }
}
