/*
 * Sets up an enemy that enters through a timed coming state and idles until a target appears. It
 * then follows the target over the nav mesh and runs prepare, attack and a retreat before
 * following again. A hit leads through DamageState to a separate, slower retreat that ends in
 * IdleState rather than FollowState. The prepare stop distance and the normal retreat duration are
 * drawn at random on each call. Health at or below zero switches to DeathState after 100 ms, once
 * the first health emission has been skipped.
 */
using System;
using UniRx;
using UnityEngine;

public sealed class Rabbit : EnemyStateBehaviour
{
    /// <summary>
    /// ComingState reads this through a lambda; it is 0 unless set in the inspector.
    /// </summary>
    [SerializeField] private int stopDistanceComingState;
    [SerializeField] private float audioStepIdleState;
    
    [SerializeField] private float durationComingState = 0.54f;
    
    [SerializeField] private float audioStepFollowState = 0.5f;
    [SerializeField] private int accelerationFollowState = 8;
    
    [SerializeField] private float durationPrepareState = 0.3f;
    
    [SerializeField] private float forceAttackState = 10f;
    [SerializeField] private float durationAttackState = 0.3f;
    
    [SerializeField] private float audioStepRetreatState = 0.5f;
    [SerializeField] private int speedOffsetRetreatState = 2;
    
    [SerializeField] private float durationDamageState = 0.3f;
    
    [SerializeField] private float audioStepAfterDamageState = 0.5f;
    [SerializeField] private int speedOffsetAfterDamageState = 2;
    [SerializeField] private float durationAfterDamageState = 0.3f;
    
    
    public ComingStateAI ComingState { get; private set; }
    public IdleStateAI IdleState { get; private set; }
    public FollowStateAI FollowState { get; private set; }
    public PrepareStateAI PrepareState { get; private set; }
    public AttackStateAI AttackState { get; private set; }
    public RetreatStateAI RetreatState { get; private set; }
    public DamageState DamageState { get; private set; }
    public RetreatStateAI AfterDamageState { get; private set; }
    public DeathStateAI DeathState { get; private set; }
    
    public override string GetVoiceSoundPath()
    {
        return "Actors/Enemies/Rabbit/Damage";
    }
    
    public override void ConfigureStates()
    {
        ComingState = new ComingStateAI(
            this,
            new Models.FmodAudioData("Actors/Enemies/Rabbit/Coming", transform),
            () => stopDistanceComingState,
            durationComingState,
            "Coming"
        );

        IdleState = new IdleStateAI(
            this,
            null,
            () => audioStepIdleState,
            "Idle"
        );

        // directionTarget reads Target.Value on each call, so the follow direction tracks whatever
        // the current target is.
        FollowState = new FollowStateAI(
            this,
            new Models.FmodAudioData("Actors/Enemies/Walking", transform),
            () => audioStepFollowState,
            () => accelerationFollowState,
            "Walking",
            directionTarget: () => Target.Value
        );

        // Each call draws a new stop distance between 1 and 1.3, so separate reads of the prepare
        // stop distance can differ.
        PrepareState = new PrepareStateAI(
            this,
            new Models.FmodAudioData("Actors/Enemies/Rabbit/Prepare", transform),
            () => UnityEngine.Random.Range(1f, 1.3f),
            durationPrepareState,
            "Prepare"
        );

        // The attack point offset is fixed at 11 here, and the attack direction comes from
        // PrepareState.LastDirection.
        AttackState = new AttackStateAI(
            this,
            null,
            new Models.FmodAudioData("Actors/Enemies/Rabbit/Attack", transform),
            () => PrepareState.LastDirection,
            forceAttackState,
            durationAttackState,
            "Attack",
            attackPointOffset: 11
        );

        // Retreat speed is the current Speed stat divided by speedOffsetRetreatState, e.g. 6 / 2 =
        // 3. Each duration request draws a value between 0.5 and 1.5.
        RetreatState = new RetreatStateAI(
            this,
            new Models.FmodAudioData("Actors/Enemies/Walking", transform),
            () => audioStepRetreatState,
            () => StatsManager.Speed.Value / speedOffsetRetreatState,
            () => UnityEngine.Random.Range(0.5f, 1.5f),
            "Retreat"
        );

        DamageState = new DamageState(
            this,
            new Models.FmodAudioData("Actors/Enemies/Hitting", transform),
            new Models.FmodAudioData("Actors/Enemies/Rabbit/Damage", transform),
            durationDamageState,
            "Damage"
        );

        // This is a second RetreatStateAI with its own id "Retreat2" that reuses the Retreat
        // animation through animatorId. Its duration is fixed at durationAfterDamageState, and its
        // speed is Speed divided by speedOffsetAfterDamageState.
        AfterDamageState = new RetreatStateAI(
            this,
            new Models.FmodAudioData("Actors/Enemies/Walking", transform),
            () => audioStepAfterDamageState,
            () => StatsManager.Speed.Value / speedOffsetAfterDamageState,
            () => durationAfterDamageState,
            "Retreat2",
            animatorId: "Retreat"
        );

        DeathState = new DeathStateAI(
            this,
            new Models.FmodAudioData("Actors/Enemies/Rabbit/Death", transform),
            "Death"
        );

        StateDefault = FollowState;
        DamageStateDefault = DamageState;
        RetreatStateDefault = RetreatState;
        IdleStateDefault = IdleState;
        // Unlike IdleStateDefault, the coming default here is the real ComingState.
        ComingStateDefault = ComingState;
        
        StatsManager.Health
                    .ObservableValue
                    .Skip(1)
                    .Where(health => health <= 0)
                    .Delay(TimeSpan.FromMilliseconds(100))
                    .Subscribe(_ => StateMachine.SetState(DeathState))
                    .AddTo(disposable);
        
        AddTransition(
            ComingState,
            IdleState,
            () => !ComingState.IsPerforming
        );

        AddTransition(
            IdleState,
            FollowState,
            () => Target.Value != null
        );

        // The check uses the agent's remaining path distance rather than straight-line distance.
        // The && order means remainingDistance is only read once the agent is on the nav mesh and
        // FollowState reports a path. For example, 1.2 remaining passes against a drawn stop
        // distance of 1.25 but fails against 1.1.
        AddTransition(
            FollowState,
            PrepareState,
            () => Agent.isOnNavMesh && FollowState.HasPath && Agent.remainingDistance <= PrepareState.CurrentStopDistance
        );

        AddTransition(
            PrepareState,
            AttackState,
            () => !PrepareState.IsPerforming
        );

        AddTransition(
            AttackState,
            RetreatState,
            () => !AttackState.IsPerforming
        );

        AddTransition(
            RetreatState,
            FollowState,
            () => !RetreatState.IsPerforming
        );

        // After a hit the rabbit backs off through AfterDamageState instead of the normal
        // RetreatState.
        AddTransition(
            DamageState,
            AfterDamageState,
            () => !DamageState.IsPerforming
        );

        // The post-damage retreat ends in IdleState, so following resumes through the Idle
        // transition only while Target.Value is non-null.
        AddTransition(
            AfterDamageState,
            IdleState,
            () => !AfterDamageState.IsPerforming
        );
    }
}
