/*
 * Builds the state machine for a second enemy type that, unlike the first, can dash at its target
 * before attacking. While following, the enemy either winds up a dash, by chance and at a set
 * distance, or winds up a normal attack. After a dash it goes straight into the attack wind-up.
 * Attack, retreat and damage handling form fixed chains, and a health subscription sets Death at
 * zero health.
 */
using System;
using System.Linq;
using FMODUnity;
using Models;
using UniRx;
using UnityEngine;
using Random = UnityEngine.Random;

public sealed class PechenegRed : EnemyStateBehaviour
{
    public IdleStateAI IdleState { get; private set; }
    public FollowStateAI FollowState { get; private set; }
    public PrepareStateAI PrepareState { get; private set; }
    /// <summary>
    /// A second PrepareStateAI instance that serves only as the wind-up before a dash.
    /// </summary>
    public PrepareStateAI PrepareDashState { get; private set; }
    public AttackStateAI AttackState { get; private set; }
    public RetreatStateAI RetreatState { get; private set; }
    public DamageState DamageState { get; private set;}
    public RetreatStateAI AfterDamageState { get; private set; }
    public DeathStateAI DeathState { get; private set; }
    public DashStateAI DashState { get; private set; }
    
    [SerializeField]
    private float audioStepIdleState;
    
    [SerializeField]
    private float audioStepFollowState = 0.5f;
    
    /// <summary>
    /// Declared int here, and returned through the acceleration lambda.
    /// </summary>
    [SerializeField]
    private int accelerationFollowState = 8;
    
    [SerializeField]
    private float durationPrepareState = 0.3f;
    
    /// <summary>
    /// Upper edge of a 0.3-wide distance window in which a dash wind-up can start.
    /// </summary>
    [SerializeField]
    private float stopDistancePrepareDashState = 2.5f;
    
    [SerializeField]
    private float durationPrepareDashState = 0.3f;
    
    [SerializeField]
    private float durationDamageState = 0.3f;
    
    [SerializeField]
    private float audioStepAfterDamageState = 0.5f;
    
    [SerializeField]
    private float durationAfterDamageState = 0.3f;

    [SerializeField]
    private int minDistanceDashState = 2;
    
    [SerializeField]
    private int forceDashState = 15;
    
    [SerializeField]
    private float durationDashState = .25f;

    public override string GetVoiceSoundPath()
    {
        return "Actors/Enemies/PechenegRed/Damage";
    }

    public override void ConfigureStates()
    {
        IdleState = new IdleStateAI(this, null, () => audioStepIdleState, "Idle");
        FollowState = new FollowStateAI(this, new FmodAudioData("Actors/Enemies/Walking", transform), () => audioStepFollowState, () => accelerationFollowState, "Walking");
        PrepareState = new PrepareStateAI(this, new FmodAudioData("Actors/Enemies/PechenegRed/Prepare", transform), () => Random.Range(1f,1.3f), durationPrepareState, "Prepare");
        // Uses a constant stop distance rather than a random one, so the dash window stays fixed.
        PrepareDashState = new PrepareStateAI(this, null, () => stopDistancePrepareDashState, durationPrepareDashState, "Prepare2", "Damage");
        // Force 10 and duration 0.32 are written inline here instead of coming from serialized
        // fields.
        AttackState = new AttackStateAI(this, null,new FmodAudioData("Actors/Enemies/PechenegRed/Attack", transform), () => PrepareState.LastDirection, 10, 0.32f,"Attack", attackPointOffset: 11);
        // Step interval 0.5 and a speed divisor of 2 are inline. With speed 6 the retreat runs at
        // 3.
        RetreatState = new RetreatStateAI(this, new FmodAudioData("Actors/Enemies/Walking", transform),  () => 0.5f, () => StatsManager.Speed.Value / 2, () => Random.Range(0.5f, 1.5f), "Retreat", true);
        DamageState = new DamageState(this, new FmodAudioData("Actors/Enemies/Hitting", transform), new FmodAudioData("Actors/Enemies/PechenegRed/Damage", transform), durationDamageState, "Damage");
        AfterDamageState = new RetreatStateAI(this, new FmodAudioData("Actors/Enemies/Walking", transform), () => audioStepAfterDamageState, () => StatsManager.Speed.Value / 2, () => durationAfterDamageState,"Retreat2", true, "Retreat");
        DeathState = new DeathStateAI(this,new FmodAudioData("Actors/Enemies/PechenegRed/Death", transform),"Death");
        // The dash follows the direction recorded by the dash wind-up, so it goes toward where the
        // target was during that wind-up.
        DashState = new DashStateAI(this, null,
            () => (PrepareDashState.LastDirection),
            minDistanceDashState, forceDashState, durationDashState, "Dash");
        
        Func<bool> isNotIdlingStay() => () => Target.Value != null;
        Func<bool> IsPreparing() => () => Agent.isOnNavMesh ? (FollowState.HasPath && Agent.remainingDistance <= PrepareState.CurrentStopDistance) : false;
        // With a stop distance of 2.5, this holds only when the remaining distance is from 2.2 to
        // 2.5. Even then, Random.Range(0,5) returns 0 to 4, so each check passes one time in five.
        Func<bool> IsPreparingDash() => () => Agent.isOnNavMesh ? (FollowState.HasPath && Agent.remainingDistance <= PrepareDashState.CurrentStopDistance && Agent.remainingDistance >= PrepareDashState.CurrentStopDistance-0.3f && Random.Range(0,5)==0) : false;
        // True once the dash wind-up is no longer performing, which moves it on to the dash.
        Func<bool> IsNotPreparingDash() => () => !PrepareDashState.IsPerforming;
        Func<bool> IsNotDashing() => () => !DashState.IsPerforming;
        Func<bool> IsAttacking() => () => !PrepareState.IsPerforming;
        Func<bool> IsNotAttacking() => () => !AttackState.IsPerforming;
        Func<bool> IsNotRetreating() => () => !RetreatState.IsPerforming;
        Func<bool> IsNotAfterDamaging() => () => !AfterDamageState.IsPerforming;
        Func<bool> IsNotDamaging() => () => !DamageState.IsPerforming;
        
        StateDefault = FollowState;
        DamageStateDefault=DamageState;
        RetreatStateDefault =RetreatState;
        IdleStateDefault = IdleState;
        
        // Same death hookup: the first value is skipped, and at health 0 or below Death is set
        // after 100 ms.
        StatsManager.Health.ObservableValue
            .Skip(1)
            .Where(health=> health <= 0)
            .Delay(TimeSpan.FromMilliseconds(100))
            .Subscribe(_ =>
            {
                StateMachine.SetState(DeathState);
            }).AddTo(disposable);
        
        AddTransition(IdleState, FollowState, isNotIdlingStay());
        // This transition and the one to PrepareState below both start from FollowState, and each
        // has its own condition.
        AddTransition(FollowState, PrepareDashState, IsPreparingDash());
        AddTransition(PrepareDashState, DashState, IsNotPreparingDash());
        // A finished dash leads into the attack wind-up, not back to following.
        AddTransition(DashState, PrepareState, IsNotDashing());
        AddTransition(FollowState, PrepareState, IsPreparing());
        AddTransition(PrepareState, AttackState, IsAttacking());
        AddTransition(AttackState, RetreatState, IsNotAttacking());
        AddTransition(RetreatState, FollowState, IsNotRetreating());
        // Damage has one fixed follow-up here, with no random branch to a dash.
        AddTransition(DamageState, AfterDamageState, IsNotDamaging());
        AddTransition(AfterDamageState, IdleState, IsNotAfterDamaging());
    }
}
