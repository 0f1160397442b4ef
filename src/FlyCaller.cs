/*
 * Configures an enemy as a state machine whose loop runs Coming, Idle, Follow, Prepare, Attack,
 * Retreat, Escape and back to Idle. Damage also leads to Escape, and health at or below zero
 * forces Death. Entering Prepare spawns a pooled RiseOfFlyes one unit toward the target and
 * remembers that point. Entering Attack spawns pooled Flyes at the same point, aimed at the
 * target. Any later state other than Prepare returns RiseOfFlyes to its pool. The pools come
 * through Zenject injection and are used only inside these state-change callbacks.
 */
using System;
using Models;
using UniRx;
using UnityEngine;
using Zenject;

public sealed class FlyCaller : EnemyStateBehaviour
{
    [SerializeField] private float durationComingState = 0.54f;
    [SerializeField] private int stopDistanceComingState;

    [SerializeField] private float audioStepIdleState;

    [SerializeField] private float audioStepFollowState = 0.5f;
    [SerializeField] private int accelerationFollowState = 8;

    [SerializeField] private float durationPrepareState = 0.3f;
    /// <summary>
    /// Remaining NavMesh distance at which Follow switches to Prepare; it is fed to PrepareState as
    /// its stop distance.
    /// </summary>
    [SerializeField] private float distanceForPrepare = 3.5f;

    [SerializeField] private float forceAttackState = 10;
    [SerializeField] private float durationAttackState = 0.3f;

    [SerializeField] private float audioStepRetreatState = 0.5f;
    /// <summary>
    /// Divisor of StatsManager speed for RetreatState. A speed of 6 with an offset of 2 gives a
    /// retreat speed of 3, and an offset of zero would divide by zero.
    /// </summary>
    [SerializeField] private int speedOffsetRetreatState = 2;
    [SerializeField] private float retreatDuration = 1;

    [SerializeField] private float durationDamageState = 0.3f;

    [SerializeField] private float audioStepAfterDamageState = 0.5f;
    [SerializeField] private int speedOffsetAfterDamageState = 2;
    [SerializeField] private float durationAfterDamageState = 0.3f;
    /// <summary>
    /// Longest time in seconds that EscapeState lasts before falling back to Idle, even if its
    /// spawn point is not reached.
    /// </summary>
    [SerializeField] private float escapeDurationTime = 2;
    
    /// <summary>
    /// Pools injected by Init; they must be set before Prepare or Attack is entered.
    /// </summary>
    private Flyes.Pool flyesPool;
    private RiseOfFlyes.Pool riseOfFlyesPool;
    private Flyes flyes;
    /// <summary>
    /// Current RiseOfFlyes instance. It is non-null from its spawn in Prepare until the next change
    /// to another state despawns it.
    /// </summary>
    private RiseOfFlyes riseOfFlyes;
    /// <summary>
    /// Point chosen on entering Prepare and reused on entering Attack, so Flyes appear where
    /// RiseOfFlyes was placed.
    /// </summary>
    private Vector3 lastSpawnPosition;


    public ComingStateAI ComingState { get; private set; }
    public IdleStateAI IdleState { get; private set; }
    public FollowStateAI FollowState { get; private set; }
    public PrepareStateAI PrepareState { get; private set; }
    public AttackStateAI AttackState { get; private set; }
    public RetreatStateAI RetreatState { get; private set; }
    public DamageState DamageState { get; private set; }
    public RetreatStateAI AfterDamageState { get; private set; }
    public DeathStateAI DeathState { get; private set; }
    public FollowStateAI EscapeState { get; private set; }
    
    
    /// <summary>
    /// Overrides the base flag to false; no water trigger handling is set up here.
    /// </summary>
    protected override bool canWaterInteraction => false;

    /// <summary>
    /// Zenject calls this with the two pools and stores them for the state callbacks.
    /// </summary>
    [Inject]
    private void Init(Flyes.Pool flyesPool, RiseOfFlyes.Pool riseOfFlyesPool)
    {
        this.flyesPool = flyesPool;
        this.riseOfFlyesPool = riseOfFlyesPool;
    }

    public override string GetVoiceSoundPath()
    {
        return "Actors/Enemies/FlyCaller/Damage";
    }

    public override void ConfigureStates()
    {
        ComingState = new ComingStateAI(this,
            new FmodAudioData("Actors/Enemies/FlyCaller/Coming", transform),
            () => stopDistanceComingState, durationComingState);


        IdleState = new IdleStateAI(this, null,
            () => audioStepIdleState,
            "Idle",
            new FmodAudioData("Actors/Enemies/FlyCaller/Idle",
                transform), null, true);

        // Follows the live Target.Value and uses an empty-path sound as its loop audio.
        FollowState = new FollowStateAI(this,
            new FmodAudioData("Actors/Enemies/FlyCaller/WalkingStep",
                transform), () => audioStepFollowState,
            () => accelerationFollowState, "Walking",
            () => Target.Value, null,
            new FmodAudioData(path: String.Empty, transform),
            null, null);

        PrepareState = new PrepareStateAI(this,
            new FmodAudioData("Actors/Enemies/FlyCaller/Prepare",
                transform), () => distanceForPrepare, durationPrepareState);

        // Applies a force of 10 as an Impulse along Prepare's last direction.
        AttackState = new AttackStateAI(this, null,
            new FmodAudioData("Actors/Enemies/FlyCaller/Attack", transform),
            () => PrepareState.LastDirection, forceAttackState, durationAttackState, "Attack",
            forceMode: ForceMode2D.Impulse);

        // The speed lambda divides the current StatsManager speed each time it runs, so speed
        // changes take effect during the retreat.
        RetreatState = new RetreatStateAI(this, null,
            () => audioStepRetreatState, () => StatsManager.Speed.Value / speedOffsetRetreatState, () =>
                retreatDuration, "Retreat", true, null,
            new FmodAudioData("Actors/Enemies/FlyCaller/Retreat", transform));

        DamageState = new DamageState(this,
            new FmodAudioData("Actors/Enemies/Hitting", transform),
            new FmodAudioData("Actors/Enemies/FlyCaller/Damage",
                transform), durationDamageState);

        AfterDamageState = new RetreatStateAI(this,
            new FmodAudioData("Actors/Enemies/FlyCaller/WalkingStep",
                transform), () =>
                audioStepAfterDamageState, () => StatsManager.Speed.Value / speedOffsetAfterDamageState, () =>
                durationAfterDamageState,
            "Retreat2",
            true,
            "Retreat");

        DeathState = new DeathStateAI(this,
            new FmodAudioData("Actors/Enemies/FlyCaller/Death", transform));

        // Picks a random spawn point the same way as any index 0 to Length-1, so spawnPoints must
        // not be empty.
        EscapeState = new FollowStateAI(this,
            new FmodAudioData("Actors/Enemies/FlyCaller/WalkingStep",
                transform),
            () => audioStepFollowState, () => accelerationFollowState,
            "Walking2", () => spawnPoints[UnityEngine.Random.Range(0, spawnPoints.Length)], null,
            audioDataLoop:  new FmodAudioData(path: String.Empty, transform),
            animatorId:"Walking");

        // The default state is Follow, not Idle.
        StateDefault = FollowState;
        DamageStateDefault = DamageState;
        RetreatStateDefault = RetreatState;
        IdleStateDefault = IdleState;
        ComingStateDefault = ComingState;
        
        // Skip(1) ignores the first emitted value. Each later value at or below zero sets
        // DeathState after 100 ms.
        StatsManager.Health.ObservableValue
            .Skip(1)
            .Where(health => health <= 0)
            .Delay(TimeSpan.FromMilliseconds(100))
            .Subscribe(a =>
            {
                StateMachine.SetState(DeathState);
            })
            .AddTo(disposable);

        CurrentState
            .Where(state => state == PrepareState)
            .Subscribe(a =>
            {
                // Target.Value must be non-null here. Normalizing makes the offset exactly one
                // unit: a target 4 units east puts the spawn point 1 unit east.
                var direction = (Target.Value.transform.position - transform.position).normalized;
                lastSpawnPosition = transform.position + direction;
                
                riseOfFlyes = riseOfFlyesPool.Spawn(lastSpawnPosition, gameObject);
            })
            .AddTo(disposable);

        CurrentState
            .Where(state => state == AttackState)
            .Subscribe(a =>
            {
                flyes = flyesPool.Spawn(lastSpawnPosition, gameObject);
                // Aims from the spawned Flyes' own position, which is lastSpawnPosition, not from
                // this enemy.
                Vector3 attackDirection = (Target.Value.transform.position - flyes.transform.position).normalized;
                flyes.SetDirection(attackDirection);
            })
            .AddTo(disposable);
        
        // Fires on each change to any state other than Prepare, including Attack, so RiseOfFlyes
        // goes back to the pool once Prepare ends. Clearing the field stops a second despawn of
        // the same instance.
        CurrentState
            .Where(state => state != PrepareState && riseOfFlyes != null)
            .Subscribe(a =>
            {
                riseOfFlyesPool.Despawn(riseOfFlyes);
                riseOfFlyes = null;
            })
            .AddTo(disposable);

        AddTransition(
            ComingState,
            IdleState,
            () => !ComingState.IsPerforming);

        AddTransition(
            IdleState,
            FollowState,
            () => Target.Value != null);

        // Unlike the Prepare callback, this condition does not check Target.Value for null.
        AddTransition(
            FollowState,
            PrepareState,
            () => Agent.isOnNavMesh &&
                  FollowState.HasPath &&
                  Agent.remainingDistance <= PrepareState.CurrentStopDistance);

        AddTransition(
            PrepareState,
            AttackState,
            () => !PrepareState.IsPerforming);

        AddTransition(
            AttackState,
            RetreatState,
            () => !AttackState.IsPerforming);

        AddTransition(
            RetreatState,
            EscapeState,
            () => !RetreatState.IsPerforming);
        
        AddTransition(
            AfterDamageState,
            FollowState,
            () => !AfterDamageState.IsPerforming);
        
        // For example, an Escape that starts at 10 s ends at 12 s with the default 2 s, or earlier
        // if the spawn point is reached.
        AddTransition(
            EscapeState,
            IdleState,
            () => EscapeState.IsTargetReached || Time.time >= EscapeState.StartTime + escapeDurationTime);

        // When the damage reaction finishes, the enemy escapes instead of resuming the chase.
        AddTransition(
            DamageState,
            EscapeState,
            () => !DamageState.IsPerforming);
    }
}
