/*
 * Builds the state machine for one enemy type out of shared AI state objects, with timings and
 * forces taken from serialized fields. Its main loop goes Idle, Follow, Prepare, Attack, Retreat
 * and back to Follow. Damage branches at random either to a retreat that ends in Idle or to a dash
 * that ends in Follow. A health subscription forces the Death state when health drops to zero or
 * below.
 */
using System;
using System.Linq;
using FMODUnity;
using Models;
using UniRx;
using UnityEngine;
using Random = UnityEngine.Random;

public sealed class PechenegGray : EnemyStateBehaviour
{
    public IdleStateAI IdleState { get; private set; }
    public FollowStateAI FollowState { get; private set; }
    public PrepareStateAI PrepareState { get; private set; }
    public AttackStateAI AttackState { get; private set; }
    public RetreatStateAI RetreatState { get; private set; }
    public DamageState DamageState { get; private set;}
    /// <summary>
    /// The after-damage retreat is a second RetreatStateAI instance with its own audio step, speed
    /// divisor, duration and animation name.
    /// </summary>
    public RetreatStateAI AfterDamageState { get; private set; }
    public DeathStateAI DeathState { get; private set; }
    public DashStateAI DashState { get; private set; }
    
    /// <summary>
    /// No initializer, so this is 0 unless set in the Inspector.
    /// </summary>
    [SerializeField]
    private float audioStepIdleState;
    
    [SerializeField]
    private float audioStepFollowState = 0.5f;
    
    [SerializeField]
    private float accelerationFollowState = 8f;
    
    [SerializeField]
    private float durationPrepareState = 0.3f;
    
    [SerializeField]
    private float forceAttackState = 10f;
    
    [SerializeField]
    private float durationAttackState = 0.32f;
    
    [SerializeField]
    private float audioStepRetreatState = 0.5f;
    
    /// <summary>
    /// Divisor on current speed while retreating, so a value of 2 halves it.
    /// </summary>
    [SerializeField]
    private int speedOffsetRetreatState = 2;
    
    [SerializeField]
    private float durationDamageState = 0.3f;
    
    [SerializeField]
    private float audioStepAfterDamageState = 0.5f;
    
    [SerializeField]
    private int speedOffsetAfterDamageState = 2;
    
    [SerializeField]
    private float durationAfterDamageState = 0.3f;

    [SerializeField]
    private int minDistanceDashState = 2;
    
    [SerializeField]
    private int forceDashState = 15;
    
    [SerializeField]
    private float durationDashState = .25f;
    
    /// <summary>
    /// Returns the same event path that the damage state below plays as its voice sound.
    /// </summary>
    public override string GetVoiceSoundPath()
    {
        return "Actors/Enemies/PechenegGray/Damage";
    }

    public override void ConfigureStates()
    {
        IdleState = new IdleStateAI(this, null, () => audioStepIdleState, "Idle");
        FollowState = new FollowStateAI(this, new FmodAudioData("Actors/Enemies/Walking", transform), () => audioStepFollowState, () => accelerationFollowState, "Walking");
        // The stop-distance lambda draws a new random value between 1 and 1.3 each time it is
        // called.
        PrepareState = new PrepareStateAI(this, new FmodAudioData("Actors/Enemies/PechenegGray/Prepare", transform), () => Random.Range(1f,1.3f), durationPrepareState, "Prepare");
        // The direction is read lazily from PrepareState, so the attack uses whatever direction
        // the wind-up last recorded.
        AttackState = new AttackStateAI(this, null, new FmodAudioData("Actors/Enemies/PechenegGray/Attack", transform), () => PrepareState.LastDirection, forceAttackState, durationAttackState,"Attack",attackPointOffset:11);
        // With speed 6 and offset 2 the retreat runs at 3. Its duration is random, from 0.5 to
        // 1.5.
        RetreatState = new RetreatStateAI(this, new FmodAudioData("Actors/Enemies/Walking", transform),  () => audioStepRetreatState, () => StatsManager.Speed.Value / speedOffsetRetreatState, () => Random.Range(0.5f, 1.5f),"Retreat", true);
        DamageState = new DamageState(this, new FmodAudioData("Actors/Enemies/Hitting", transform), new FmodAudioData("Actors/Enemies/PechenegGray/Damage", transform), durationDamageState, "Damage");
        // Unlike the normal retreat, this one always lasts the serialized fixed duration.
        AfterDamageState = new RetreatStateAI(this, new FmodAudioData("Actors/Enemies/Walking", transform), () => audioStepAfterDamageState, () => StatsManager.Speed.Value / speedOffsetAfterDamageState, () => durationAfterDamageState,"Retreat2", true, "Retreat");
        DeathState = new DeathStateAI(this,new FmodAudioData("Actors/Enemies/PechenegGray/Death", transform),"Death");
        // Points from the target to this enemy, with z dropped, so the dash moves away. At (3,0)
        // with the target at (0,0) it gives (1,0). With no target it gives a zero vector.
        DashState = new DashStateAI(this, null,
            () => (Target.Value != null ? (Vector2)(transform.position - Target.Value.position).normalized : Vector2.zero),
            minDistanceDashState, forceDashState, durationDashState, "Dash");
        // Each local function returns a closure that reads state only when it is evaluated, not
        // when the transition is registered.
        Func<bool> isNotIdlingStay() => () => Target.Value != null;
        // Off the NavMesh this is false without reading remainingDistance. On it, a path must
        // exist and the agent must be within the prepare stop distance.
        Func<bool> IsPreparing() => () => Agent.isOnNavMesh ? (FollowState.HasPath && Agent.remainingDistance <= PrepareState.CurrentStopDistance) : false;
        Func<bool> IsNotDashing() => () => !DashState.IsPerforming;
        // True once the wind-up is no longer performing, which moves Prepare on to Attack.
        Func<bool> IsAttacking() => () => !PrepareState.IsPerforming;
        Func<bool> IsNotAttacking() => () => !AttackState.IsPerforming;
        Func<bool> IsNotRetreating() => () => !RetreatState.IsPerforming;
        Func<bool> IsNotAfterDamaging() => () => !AfterDamageState.IsPerforming;
        Func<bool> IsNotDamaging() => () => !DamageState.IsPerforming;
        
        // Fills the inherited default slots for the general, damage, retreat and idle states.
        StateDefault = FollowState;
        DamageStateDefault=DamageState;
        RetreatStateDefault =RetreatState;
        IdleStateDefault = IdleState;
        
        // Skip(1) drops the first emitted value. Only non-positive health passes, and Death is set
        // 100 ms later. AddTo ties the subscription to the disposable.
        StatsManager.Health.ObservableValue
            .Skip(1)
            .Where(health=> health <= 0)
            .Delay(TimeSpan.FromMilliseconds(100))
            .Subscribe(_ =>
            {
                StateMachine.SetState(DeathState);
            }).AddTo(disposable);
        
        AddTransition(IdleState, FollowState, isNotIdlingStay());
        AddTransition(DashState, FollowState, IsNotDashing());
        AddTransition(FollowState, PrepareState, IsPreparing());
        AddTransition(PrepareState, AttackState, IsAttacking());
        AddTransition(AttackState, RetreatState, IsNotAttacking());
        AddTransition(RetreatState, FollowState, IsNotRetreating());
        // When damage ends, one of the two listed states is picked at random as the next state.
        AddRandomTransition(DamageState, new State[] {AfterDamageState, DashState}, IsNotDamaging());
        // The after-damage path ends in Idle, which returns to Follow once a target is present.
        AddTransition(AfterDamageState, IdleState, IsNotAfterDamaging());
    }
}
