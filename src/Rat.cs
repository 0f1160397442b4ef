/*
 * Configures a rat enemy whose loop runs idle, follow, prepare and a lunging attack, then goes
 * straight back to follow with no retreat step. ConfigureStates builds the states with their audio
 * events and labels. It makes idle the main default and registers guarded transitions between the
 * states. When health reaches zero, the rat switches to its death state and its GameObject is
 * scheduled for destruction.
 */
using System;
using FMODUnity;
using UnityEngine;
using UnityEngine.AI;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;
using Zenject;
using UniRx;

public sealed class Rat : EnemyStateBehaviour
{
    private Vector3 startDirection;
    
    [SerializeField] private float durationComingState = 0.54f;
    [SerializeField] private int stopDistanceComingState;
    
    [SerializeField] private float audioStepFollowState = 0.5f;
    [SerializeField] private int accelerationFollowState = 8;
    
    [SerializeField] private int stopDistancePrepareState = 1;
    [SerializeField] private float durationPrepareState = 0.5f;
    
    [SerializeField] private float forceAttackState = 10;
    [SerializeField] private float durationAttackState = 0.3f;
    
    [SerializeField] private float durationDamageState = 0.3f;

    public ComingStateAI ComingState { get; private set; }

    public IdleStateAI IdleState { get; private set; }

    public FollowStateAI FollowState { get; private set; }
    
    public PrepareStateAI PrepareState { get; private set; }

    public AttackStateAI AttackState { get; private set; }

    public DamageState DamageState { get; private set; }
    public DeathStateAI DeathState { get; private set; }

    public override string GetVoiceSoundPath() => "Actors/Enemies/Rat/Damage";


    public override void ConfigureStates()
    {
        ComingState = new ComingStateAI(this, null,
            () => stopDistanceComingState, durationComingState, "Coming");
        
        // Idle reuses the follow audio step and passes a Walking label.
        IdleState = new IdleStateAI(this, null, 
            () => audioStepFollowState, "Idle", null, "Walking", true);

        // Follow moves toward the current target's transform, which is read through a lambda each
        // time the state needs it.
        FollowState = new FollowStateAI(this, 
            new Models.FmodAudioData(
                path: "Actors/Enemies/Walking",
                transform: transform), 
            () => audioStepFollowState, () => accelerationFollowState, 
            "Walking", () => Target.Value.transform);

        PrepareState = new PrepareStateAI(this, 
            new Models.FmodAudioData(
                path: "Actors/Enemies/Rat/Prepare", 
                transform: transform),
            () => stopDistancePrepareState, durationPrepareState, "Prepare");

        // The attack direction is PrepareState.LastDirection, the direction taken while preparing,
        // so the lunge does not re-aim at the target during the attack. The force is applied as a
        // single impulse.
        AttackState = new AttackStateAI(this, null,
            new Models.FmodAudioData(
                path: "Actors/Enemies/Rat/Attack", 
                transform: transform),
            () => PrepareState.LastDirection, forceAttackState, durationAttackState, "Attack",
            null, 11f, ForceMode2D.Impulse, 0f, false, true);

        DamageState = new DamageState(this, 
            new Models.FmodAudioData(
                path: "Actors/Enemies/Hitting", 
                transform: transform),
            new Models.FmodAudioData(
                path: "Actors/Enemies/Rat/Damage", 
                transform: transform), 
            durationDamageState);
        
        DeathState = new DeathStateAI(this, 
            new Models.FmodAudioData(
                path: "Actors/Enemies/Rat/Death", 
                transform: transform), "Death");
        
        StateDefault = IdleState;
        DamageStateDefault = DamageState;
        
        IdleStateDefault = IdleState;
        ComingStateDefault = ComingState;

        // There is no Skip here, so every emitted value at or below zero passes the filter. After
        // 100 ms the death state is set, and the GameObject is destroyed 2 seconds later, about
        // 2.1 s after the health change.
        StatsManager.Health.ObservableValue.Where(health => health <= 0).Delay(TimeSpan.FromMilliseconds(100)).Subscribe(_ =>
        {
            StateMachine.SetState(DeathState);
            Destroy(gameObject, 2f);
        }).AddTo(this);

        AddTransition(ComingState, IdleState, 
            () => !ComingState.IsPerforming);
        
        AddTransition(IdleState, FollowState,
            () => Target.Value != null);
        
        AddTransition(FollowState, PrepareState,
            () => Agent.isOnNavMesh && FollowState.HasPath && 
                  Agent.remainingDistance <= PrepareState.CurrentStopDistance);

        AddTransition(PrepareState, AttackState,
            () => !PrepareState.IsPerforming);
        
        // After attacking, the rat goes straight back to following, while damage recovery returns
        // it to idle.
        AddTransition(AttackState, FollowState,
            () => !AttackState.IsPerforming);
        
        AddTransition(DamageState, IdleState,
            () => !DamageState.IsPerforming);
    }
}
