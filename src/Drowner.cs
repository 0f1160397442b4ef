/*
 * Configures an enemy as a state machine. It builds each AI state with its sounds, timings and
 * forces, picks the default states, and registers reactive hooks and transitions. The main loop
 * runs Coming, Idle, Follow, Prepare, Attack, then Escape, and Escape leads back to Follow or
 * Idle. Damage leads to JumpBack, then to Follow or Escape. Touching a Water-tagged trigger forces
 * Dive and then WaterComing on timers, hiding the health slider in between. Health at or below
 * zero forces Death, and every subscription is tied to the shared disposable.
 */
using System;
using Models;
using UniRx;
using UniRx.Triggers;
using UnityEngine;

public sealed class Drowner : EnemyStateBehaviour
{
    /// <summary>
    /// Agent acceleration used outside JumpBackState, and passed to FollowState and EscapeState
    /// through lambdas. It is not serialized, so only code changes it.
    /// </summary>
    private float acceleration = 3;
    /// <summary>
    /// Acceleration used in JumpBackState and passed to WaterComingState: 7 against the usual 3.
    /// </summary>
    private float highAcceleration = 7;

    [SerializeField] private float durationComingState = 0.6f;
    [SerializeField] private int stopDistanceComingState;
    [SerializeField] private float audioStepWaterComingState = 0.3f;

    [SerializeField] private float audioStepIdleState;

    [SerializeField] private float audioStepFollowState = 0.3f;

    [SerializeField] private float audioStepEscapeState = 0.3f;

    [SerializeField] private int stopDistancePrepareState = 2;
    [SerializeField] private float durationPrepareState = 0.2f;

    [SerializeField] private int forceAttackState = 80;
    [SerializeField] private float durationAttackState = 0.5f;
    [SerializeField] private int forceReduceAttackState = 3;

    [SerializeField] private float durationDamageState = 0.3f;

    [SerializeField] private float durationDiveState = 0.3f;

    [SerializeField] private int forceJumpBackState = 70;
    [SerializeField] private float durationJumpBackState = 0.5f;
    [SerializeField] private float forceReduceJumpBackState = 3;
    
    public ComingStateAI ComingState { get; private set; }
    public FollowStateAI WaterComingState { get; private set; }
    public IdleStateAI IdleState { get; private set; }
    public FollowStateAI FollowState { get; private set; }
    public FollowStateAI EscapeState { get; private set; }
    public PrepareStateAI PrepareState { get; private set; }
    public AttackStateAI AttackState { get; private set; }
    public DamageState DamageState { get; private set; }
    public AdditionalStateAI DiveState { get; private set; }
    public JumpBackStateAI JumpBackState { get; private set; }
    public DeathStateAI DeathState { get; private set; }

    /// <summary>
    /// Returns the same damage event path that DamageState is given as its second sound.
    /// </summary>
    public override string GetVoiceSoundPath()
    {
        return "Actors/Enemies/Drowner/Damage";
    }

    /// <summary>
    /// The states are created first because AddTransition and the default assignments read the
    /// property values when they are called. A transition registered before its state is built
    /// would receive null.
    /// </summary>
    public override void ConfigureStates()
    {
       
        ComingState = new ComingStateAI(this,
            new FmodAudioData("Actors/Enemies/Drowner/Coming", transform),
            () => stopDistanceComingState, durationComingState);

        // WaterComingState reads highAcceleration rather than acceleration, and plays the WaterUp
        // sound instead of walking steps.
        WaterComingState = new FollowStateAI(this,
            new FmodAudioData("Actors/WaterUp", transform),
            () => audioStepWaterComingState,
            () => highAcceleration, "Coming2");

        IdleState = new IdleStateAI(this, null,
            () => audioStepIdleState,
            "Idle", null, null, true);

        FollowState = new FollowStateAI(this,
            new FmodAudioData("Actors/Enemies/Walking", transform),
            () => audioStepFollowState,
            () => acceleration, "Walking");

        // The target lambda picks a random spawn point each time it runs. The int overload of
        // Random.Range excludes its upper bound, so indices run from 0 to Length-1, and
        // spawnPoints must not be empty.
        EscapeState = new FollowStateAI(this,
            new FmodAudioData("Actors/Enemies/Walking", transform),
            () => audioStepEscapeState,
            () => acceleration, "Walking2", () => spawnPoints[UnityEngine.Random.Range(0, spawnPoints.Length)],
            animatorId:"Walking");

        PrepareState = new PrepareStateAI(this,
            new FmodAudioData("Actors/Enemies/Drowner/Prepare",
                transform), () => stopDistancePrepareState, durationPrepareState);

        // The lunge direction comes from PrepareState.LastDirection, read when the lambda runs,
        // not from the target's current position.
        AttackState = new AttackStateAI(this, null,
            new FmodAudioData("Actors/Enemies/Drowner/Attack", transform),
            () => PrepareState.LastDirection,
            forceAttackState,
            durationAttackState,
            "Attack", null, 11f, ForceMode2D.Force,
            forceReduceAttackState, false, true);

        DamageState = new DamageState(this, new FmodAudioData("Actors/Enemies/Hitting", transform),
            new FmodAudioData("Actors/Enemies/Drowner/Damage", transform),
            durationDamageState);

        DiveState = new AdditionalStateAI(this,
            new FmodAudioData("Actors/WaterDown", transform),
            durationDiveState, "Additional");

        JumpBackState =
            new JumpBackStateAI(this, forceJumpBackState, durationJumpBackState,
                "Retreat", forceReduce: forceReduceJumpBackState);
        
        DeathState = new DeathStateAI(this, new FmodAudioData("Actors/Enemies/Drowner/Death", transform));
        
        StateDefault = IdleState;
        DamageStateDefault = DamageState;
        RetreatStateDefault = JumpBackState;
        IdleStateDefault = IdleState;
        ComingStateDefault = ComingState;
        
        // Skip(1) drops the first value the observable emits. After that, each value at or below
        // zero sets DeathState 100 ms later.
        StatsManager.Health.ObservableValue
            .Skip(1)
            .Where(health => health <= 0)
            .Delay(TimeSpan.FromMilliseconds(100))
            .Subscribe(a =>
            {
                StateMachine.SetState(DeathState);
            })
            .AddTo(disposable);

        CurrentState.Subscribe(state =>
        {
            // Recomputed on every state change: 7 while in JumpBackState, 3 otherwise.
            Agent.acceleration = state == JumpBackState ? highAcceleration : acceleration;
        }).AddTo(disposable); 

        // Only Water-tagged triggers count, and not while already in WaterComingState, so
        // surfacing inside water does not restart the dive. ShareReplay lets the two subscribers
        // below share one trigger subscription.
        var waterStream = gameObject
            .OnTriggerEnter2DAsObservable()
            .Where(x =>
            {
                if (x.tag == "Water")
                {
                    return CurrentState?.Value != WaterComingState;
                }

                return false;
            })
            .Delay(TimeSpan.FromMilliseconds(100))
            .ShareReplay();
        
        waterStream
            .Subscribe(a =>
            {
                // 100 ms after contact, the enemy dives and its health slider is hidden.
                StateMachine.SetState(DiveState);
                UiActorManager.SetHealthSliderVisibility(false);
            })
            .AddTo(disposable); 
        
        // The extra 1 s delay brings back WaterComingState and the slider 1.1 s after contact.
        // That is 1 s after Dive began, earlier than the 2 s Dive transition below.
        waterStream.Delay(TimeSpan.FromSeconds(1))
            .Subscribe(a =>
            {
                StateMachine.SetState(WaterComingState);
                UiActorManager.SetHealthSliderVisibility(true);
            })
            .AddTo(disposable);

        AddTransition(
            ComingState, 
            IdleState, 
            () => !ComingState.IsPerforming);

        // Both Idle-to-Follow transitions need a target, and the second also waits until 2 s after
        // Idle started.
        AddTransition(
            IdleState, 
            FollowState, 
            () => Target.Value != null);
        
        AddTransition(
            IdleState,
            FollowState,
            () => Time.time > IdleState.StartTime + 2 && Target.Value != null);

        // Needs a NavMesh path and a remaining distance within PrepareState's stop distance. The
        // Id check compares against "Walking", the string FollowState is built with. EscapeState
        // is built with "Walking2" and passes "Walking" only as animatorId.
        AddTransition(
            FollowState,
            PrepareState,
            () => Agent.isOnNavMesh &&
                  Target.Value != null &&
                  FollowState.HasPath &&
                  Agent.remainingDistance <= PrepareState.CurrentStopDistance &&
                  StateMachine.currentState.Value.Id == "Walking");

        AddTransition(
            PrepareState,
            AttackState,
            () => !PrepareState.IsPerforming);

        AddTransition(
            AttackState,
            EscapeState,
            () => !AttackState.IsPerforming);
        
        // Fallback for a dive that lasts 2 s; the timed water subscription normally switches to
        // WaterComingState first.
        AddTransition(
            DiveState,
            WaterComingState,
            () => Time.time > DiveState.StartTime + 2);
        
        // For example, resurfacing that starts at 5.0 s hands over to Follow once Time.time passes
        // 5.6 s.
        AddTransition(
            WaterComingState,
            FollowState,
            () => Time.time > WaterComingState.StartTime + 0.6);

        // A random transition picks one state from the given array when its condition holds.
        AddRandomTransition(
            JumpBackState,
            new[] { FollowState, EscapeState },
            () => !JumpBackState.IsPerforming);

        // The array holds only JumpBackState, so Damage always ends in JumpBack.
        AddRandomTransition(
            DamageState,
            new[] { JumpBackState },
            () => !DamageState.IsPerforming);
        
        // Escape ends only when its randomly chosen spawn point is reached.
        AddRandomTransition(
            EscapeState,
            new State[] {FollowState, IdleState},
            () => EscapeState.IsTargetReached);
    }
}
