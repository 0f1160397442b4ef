/*
 * Configures a melee enemy as a state machine whose main loop walks toward its target, pauses to
 * prepare, attacks, backs away and then resumes following. ConfigureStates builds every state
 * object with its audio event, label and tuning values. It fills the base class default slots and
 * registers guarded transitions between the states. A health subscription forces the death state,
 * and a state subscription keeps the attack point enabled only while the attack state runs. Damage
 * leads through a short retreat to idle, after which the usual idle-to-follow rule applies again.
 */
using System;
using FMODUnity;
using UniRx;
using UnityEngine;
using Zenject;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;
using Projectiles.RotatedProjectile;
using UnityEngine.AI;

public sealed class Prisoner : EnemyStateBehaviour
{
    /// <summary>
    /// Inspector-tunable values grouped per state. Some reach the states through lambdas, which
    /// read the field on every call. Others, such as the coming, prepare, damage and rotation
    /// durations, are passed as plain floats, so they are copied when the states are built.
    /// </summary>
    [SerializeField, Header("Coming")] private int stopDistanceComingState;
    [SerializeField] private float durationComingState = 0.54f;

    [SerializeField, Header("Idle")] private float audioStepIdleState;

    [SerializeField, Header("Follow")] private float audioStepFollowState = 0.5f;
    [SerializeField] private int accelerationFollowState = 8;

    [SerializeField, Header("Retreat")] private float durationRetreatState = 1;

    [SerializeField, Header("Prepare")] private float durationPrepareState = 0.3f;
    [SerializeField] private float distancePrepareState = 1.5f;

    [SerializeField, Header("Damage")] private float durationDamageState = 0.3f;
    [SerializeField] private float audioStepAfterDamageState = 0.5f;
    [SerializeField] private float durationAfterDamageState = 0.3f;

    [SerializeField, Header("Rotation")] private float durationRotateState = 2;
    [SerializeField] private float forceAttackState = 10;

    public ComingStateAI ComingState { get; private set; }

    public IdleStateAI IdleState { get; private set; }

    public FollowStateAI FollowState { get; private set; }
    
    public PrepareStateAI PrepareState { get; private set; }

    public AttackStateAI RotateState { get; private set; }
    
    public RetreatStateAI RetreatState { get; private set; }
    public DamageState DamageState { get; private set; }
    public RetreatStateAI AfterDamageState { get; private set; }
    public DeathStateAI DeathState { get; private set; }
    
    private IFactory<Vector2, RotatedProjectileEnemy> projectileFactory;

    public override string GetVoiceSoundPath() => "Actors/Enemies/Prisoner/Damage";

    public override void ConfigureStates()
    {
        ComingState = new ComingStateAI(this,
            new Models.FmodAudioData(
                path: "Actors/Enemies/Rabbit/Coming", 
                transform: transform), () => stopDistanceComingState, 
            durationComingState, "Coming");

        IdleState = new IdleStateAI(this, null,
            () => audioStepIdleState, "Idle", null, null, true);

        FollowState = new FollowStateAI(this, 
            new Models.FmodAudioData(
                path: "Actors/Enemies/Walking", 
                transform: transform),
            () => audioStepFollowState, 
            () => accelerationFollowState, 
            "Walking");

        PrepareState = new PrepareStateAI(this, 
            new Models.FmodAudioData(
                path: "Actors/Enemies/Prisoner/Prepare", 
                transform: transform),
            () => distancePrepareState, durationPrepareState, "Prepare");

        // The direction is recomputed on each call as the unit vector from this enemy to the
        // target, with z dropped by the Vector2 cast. For example, self at (0,0) and target at
        // (3,4) gives (0.6,0.8).
        RotateState = new AttackStateAI(this, null, null,
            () => (Vector2)(Target.Value.transform.position - transform.position).normalized, 
            forceAttackState, durationRotateState, "Attack", "Additional",
            11f, ForceMode2D.Force, 0f, false, false,
            new Models.FmodAudioData(
                path: "Actors/Enemies/Prisoner/Attack", 
                transform: transform));

        // Retreat moves at half the current speed stat, so a speed of 4 gives 2. It uses a fixed
        // 0.5 audio step instead of a serialized field.
        RetreatState = new RetreatStateAI(this, 
            new Models.FmodAudioData(
                path: "Actors/Enemies/Walking", 
                transform: transform), 
            () => 0.5f, () => StatsManager.Speed.Value / 2, 
            () => durationRetreatState, "Retreat", isFaceToTarget: true);

        DamageState = new DamageState(this, 
            new Models.FmodAudioData(
                path: "Actors/Enemies/Hitting", 
                transform: transform),
            new Models.FmodAudioData(
                path: "Actors/Enemies/Prisoner/Damage", 
                transform: transform), 
            durationDamageState);
        
        // A second retreat instance for the post-damage phase. It has the same walking sound and
        // half speed, but its own step, duration and labels.
        AfterDamageState = new RetreatStateAI(this, 
            new Models.FmodAudioData(
                path: "Actors/Enemies/Walking", 
                transform: transform),
            () => audioStepAfterDamageState, () => StatsManager.Speed.Value / 2, 
            () => durationAfterDamageState, "Retreat2", isFaceToTarget: true, "Retreat");
        
        DeathState = new DeathStateAI(this,
            new Models.FmodAudioData(
                path: "Actors/Enemies/Prisoner/Death", 
                transform: transform),
            "Death");

        ComingStateDefault = ComingState;
        StateDefault = FollowState;
        DamageStateDefault = DamageState;
        RetreatStateDefault = RetreatState;
        IdleStateDefault = IdleState;

        // Skip(1) ignores the first emitted health value, so only later values at or below zero
        // switch to the death state, 100 ms after the change. AddTo disposes the subscription when
        // this component's GameObject is destroyed.
        StatsManager.Health.ObservableValue.Skip(1)
            .Where(health => health <= 0).Delay(TimeSpan.FromMilliseconds(100)).Subscribe(_ =>
                StateMachine.SetState(DeathState)).AddTo(this);
        
        // Enables the attack point object while the current state is RotateState and disables it
        // on every other state.
        CurrentState.Subscribe(x => AttackPoint.gameObject.SetActive(x == RotateState)).AddTo(this);

        AddTransition(ComingState, IdleState, 
            () => !ComingState.IsPerforming);
        
        AddTransition(IdleState, FollowState,
            () => Target.Value != null);
        
        // Only fires when the agent is on the NavMesh and the follow state has a path. If
        // CurrentStopDistance is 1.5, a remaining distance of 1.2 switches to preparing.
        AddTransition(FollowState, PrepareState,
            () => Agent.isOnNavMesh && FollowState.HasPath && 
                  Agent.remainingDistance <= PrepareState.CurrentStopDistance);

        AddTransition(PrepareState, RotateState,
            () => !PrepareState.IsPerforming);
        
        AddTransition(RotateState, RetreatState,
            () => !RotateState.IsPerforming);
        
        AddTransition(RetreatState, FollowState,
            () => !RetreatState.IsPerforming);
        
        // Damage recovery ends in idle rather than follow, so the enemy rejoins the loop through
        // the idle-to-follow check on Target.
        AddTransition(DamageState, AfterDamageState,
            () => !DamageState.IsPerforming);
        
        AddTransition(AfterDamageState, IdleState,
            () => !AfterDamageState.IsPerforming);
    }
}
