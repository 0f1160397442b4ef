/*
 * Builds the RatCaller enemy's state machine, which summons rats while in a cast state.
 * ConfigureStates creates the states, then wires the loop: follow the target until within casting
 * range, cast while a reactive timer spawns rats through the injected EnemyFactory, retreat, run
 * toward a random spawn point, then idle. It follows again once a target is set. Damage also sends
 * it running to a spawn point, and a health subscription switches it to the death state.
 */
using System;
using Actors.Enemies;
using Managers;
using UniRx;
using UnityEngine;
using Zenject;

public sealed class RatCaller : EnemyStateBehaviour
{
   
    
    [SerializeField] private Rat ratPrefab;
    
    /// <summary>
    /// ratCount divides the part of the cast after delayPrepareState into equal spawn intervals, so
    /// it must be positive.
    /// </summary>
    [SerializeField] private int ratCount = 3;
    [SerializeField] private float spawnInterval = 0.4f;
    
    [SerializeField] private float durationComingState = 0.54f;
    [SerializeField] private int stopDistanceComingState;

    [SerializeField] private float audioStepIdleState;


    [SerializeField] private float audioStepFollowState = 0.5f;
    [SerializeField] private int accelerationFollowState = 8;

    [SerializeField] private float delayPrepareState = 1f;
    [SerializeField] private float durationPrepareState = 3f;
    /// <summary>
    /// This is the path distance at which following turns into casting. It is passed as a fixed
    /// stop distance for CastState.
    /// </summary>
    [SerializeField] private float distanceForPrepare = 3.5f;

    [SerializeField] private float forceAttackState = 10f;
    [SerializeField] private float durationAttackState = 0.3f;

    [SerializeField] private float audioStepRetreatState = 0.5f;
    [SerializeField] private int speedOffsetRetreatState = 2;
    [SerializeField] private float retreatDuration = 1f;

    [SerializeField] private float durationDamageState = 0.3f;


    [SerializeField] private float audioStepAfterDamageState = 0.5f;
    [SerializeField] private int speedOffsetAfterDamageState = 2;
    [SerializeField] private float durationAfterDamageState = 0.3f;

    [SerializeField] private float escapeDurationTime = 2f;
    public ComingStateAI ComingState { get; private set; }
    public IdleStateAI IdleState { get; private set; }

    public FollowStateAI FollowState { get; private set; }

    public PrepareStateAI CastState { get; private set; }

    public AttackStateAI AttackState { get; private set; }

    public RetreatStateAI RetreatState { get; private set; }

    public DamageState DamageState { get; private set; }
    public RetreatStateAI AfterDamageState { get; private set; }
    public DeathStateAI DeathState { get; private set; }
    public FollowStateAI EscapeState { get; private set; }
    
    private EnemyFactory enemyFactory;

    /// <summary>
    /// Zenject calls this method to supply the factory. The spawn subscription uses enemyFactory
    /// whenever a rat is due, so injection must have happened before the first cast.
    /// </summary>
    [Inject]
    private void Init(EnemyFactory enemyFactory)
    {
        this.enemyFactory = enemyFactory;
    }
    
    
    protected override bool canWaterInteraction { get => false; }

    public override string GetVoiceSoundPath()
    {
        return "Actors/Enemies/RatCaller/Damage";
    }

    public override void ConfigureStates()
    {
        ComingState = new ComingStateAI(this, new Models.FmodAudioData("Actors/Enemies/FlyCaller/Coming", transform), () => stopDistanceComingState, durationComingState, "Coming");
        
        IdleState = new IdleStateAI(this, null, () => audioStepIdleState, "Idle");

        FollowState = new FollowStateAI(this, new Models.FmodAudioData("Actors/Enemies/Walking", transform), () => audioStepFollowState, () => accelerationFollowState, "Walking", () => Target.Value);

        // durationPrepareState sets both how long the cast lasts and the window in which rats are
        // spawned.
        CastState = new PrepareStateAI(this, stopDistance: () => distanceForPrepare, duration: durationPrepareState, animatorId: "Additional", audioData: new Models.FmodAudioData("Actors/Enemies/RatCaller/Attack", transform));

        RetreatState = new RetreatStateAI(this,
            new Models.FmodAudioData("Actors/Enemies/Walking", transform),
            () => audioStepRetreatState,
            () => StatsManager.Speed.Value / speedOffsetRetreatState,
            () => retreatDuration,
            "Retreat", true);
        
        DamageState = new DamageState(this, new Models.FmodAudioData("Actors/Enemies/Hitting", transform),
            new Models.FmodAudioData("Actors/Enemies/RatCaller/Damage", transform), durationDamageState, "Damage");
        
        AfterDamageState = new RetreatStateAI(this,
            new Models.FmodAudioData("Actors/Enemies/Walking", transform),
            () => audioStepAfterDamageState,
            () => StatsManager.Speed.Value / speedOffsetAfterDamageState,
            () => durationAfterDamageState,
            "Retreat2", animatorId: "Retreat");
        
        DeathState = new DeathStateAI(this, new Models.FmodAudioData("Actors/Enemies/RatCaller/Death", transform));
        
        // Each call of the target supplier picks a spawn point at random. Random.Range with int
        // bounds excludes the upper bound, so the index stays inside the array.
        EscapeState = new FollowStateAI(this,
            new Models.FmodAudioData("Actors/Enemies/Walking", transform),
            () => audioStepFollowState, () => accelerationFollowState, "Walking2", () => spawnPoints[UnityEngine.Random.Range(0, spawnPoints.Length)], animatorId: "Walking");
        

        StateDefault = FollowState;
        DamageStateDefault = DamageState;
        RetreatStateDefault = RetreatState;
        IdleStateDefault = IdleState;
        ComingStateDefault = ComingState;

        // This is the same death trigger as other enemies. AddTo(this) ties the subscription to
        // this component's GameObject, so it is disposed when the object is destroyed.
        StatsManager.Health.ObservableValue
            .Skip(1)
            .Where(health => health <= 0)
            .Delay(TimeSpan.FromMilliseconds(100))
            .Subscribe(a =>
            {
                StateMachine.SetState(DeathState);
            })
            .AddTo(this);

        // Trace with the defaults (delay 1, duration 3, 3 rats): the interval is (3 − 1) / 3 ≈
        // 0.667 s. StartWith spawns a rat at 1.0 s, and ticks follow at about 1.67, 2.33 and 3.0
        // s. The tick at 3.0 s coincides with the cast ending, so it spawns only if the state has
        // not changed yet. TakeUntil stops spawning once the state leaves CastState, and
        // SelectManyLatest drops an earlier timer if the cast is entered again.
        CurrentState
            .Where(state => state == this.CastState)
            .Delay(TimeSpan.FromSeconds(delayPrepareState))
            .SelectManyLatest(a =>
                Observable.Interval(TimeSpan.FromSeconds((durationPrepareState - delayPrepareState) / ratCount))
                    .StartWith(0)
                    .TakeUntil(this.CurrentState.Where(x => x != this.CastState)))
            .Subscribe(a =>
            {
                // Each rat is created at the caller's current position under the same parent. The
                // selector passes the new rat's StateDefault.
                enemyFactory
                    .Create(ratPrefab.gameObject, transform.parent, transform.position, (behaviour) => behaviour.StateDefault);
            })
            .AddTo(this);



        // переходит в следующее состояние после окончании времени выполнения текущего состояния
        AddTransition(
            ComingState,
            IdleState,
            () => !ComingState.IsPerforming);

        AddTransition(
            IdleState,
            FollowState,
            () => Target.Value != null);

        AddTransition(
            FollowState,
            CastState,
            () =>  Agent.isOnNavMesh ? FollowState.HasPath && Agent.remainingDistance <= CastState.CurrentStopDistance : false);

        AddTransition(
            CastState,
            RetreatState,
            () => !CastState.IsPerforming);

        // After retreating, the caller heads for a spawn point instead of resuming the chase.
        AddTransition(
            RetreatState,
            EscapeState,
            () => !RetreatState.IsPerforming);

        AddTransition(
            AfterDamageState,
            FollowState,
            () => !AfterDamageState.IsPerforming
            );
        // Escape ends either on arrival or after escapeDurationTime. With a start time of 10.0 s
        // and 2 s, it ends at 12.0 s at the latest.
        AddTransition(
            EscapeState,
            IdleState,
            () => EscapeState.IsTargetReached || Time.time >= EscapeState.StartTime + escapeDurationTime);
        
        // Damage sends the caller straight into the escape run toward a spawn point.
        AddTransition(
            DamageState,
            EscapeState,
            () => !DamageState.IsPerforming
        );
    }
}
