/*
 * Builds and runs a kamikaze enemy that arrives, idles until it has a target, chases it and blows
 * itself up on contact or on death. ConfigureStates creates each state with its audio and
 * animation names, sets the defaults, and registers transitions ending in PrepareExplode →
 * Explode. Lethal damage jumps straight to PrepareExplode, and entering the death state raises
 * OnDied with the last damage data. IsChangeStateAllowed stops outside state changes once the
 * explosion sequence has started.
 */
using System;
using DG.Tweening;
using Models;
using UnityEngine;
using UnityEngine.Serialization;
using UniRx;
using UniRx.Triggers;
using Custom;

public sealed class Kamikaze : EnemyStateBehaviour
{
  [SerializeField]
  private float durationComingState = 0.54f;
  [SerializeField]
  private OverlapDamager overlapDamager;

  [SerializeField]
  private int stopDistanceComingState;

  [SerializeField]
  private float audioStepIdleState;

  [SerializeField]
  private float audioStepFollowState = 0.5f;

  [SerializeField]
  private int accelerationFollowState = 8;

  [SerializeField]
  private float durationPrepareState = 0.3f;
  
  [FormerlySerializedAs("prepareDurationMin")] 
  [SerializeField] 
  private float prepareDistanceMin = 1f;
  
  [FormerlySerializedAs("prepareDurationMax")]
  [SerializeField] 
  private float prepareDistanceMax = 1.3f;

  [SerializeField]
  private float durationDamageState = 0.3f;
  
  [SerializeField]
  private float audioStepAfterDamageState = 0.5f;

  [SerializeField]
  private int speedOffsetAfterDamageState = 2;

  [SerializeField]
  private float durationAfterDamageState = 0.3f;
  
  public ComingStateAI ComingState { get; private set; }
  public IdleStateAI IdleState { get; private set; }
  public FollowStateAI FollowState { get; private set; }
  public PrepareStateAI PrepareExplode { get; private set; }
  public DeathStateAI Explode { get; private set; }
  public DamageState DamageState { get; private set; }
  public RetreatStateAI AfterDamageState { get; private set; }

  public override string GetVoiceSoundPath()
  {
    return "Actors/Enemies/Kamikaze/Damage";
  }

  public override void ConfigureStates()
  {
    ComingState = new ComingStateAI(
      this,
      new FmodAudioData("Actors/Enemies/Rabbit/Coming", transform, overlapDurationMin: 0), 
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
    FollowState = new FollowStateAI(
      this, 
      new FmodAudioData("Actors/Enemies/Walking", transform, overlapDurationMin: 0), 
      () => audioStepFollowState,
      () => accelerationFollowState,
      "Walking",
      () => Target.Value
    );
    // A new stop distance is drawn between prepareDistanceMin and prepareDistanceMax, so each
    // approach triggers at a slightly different range.
    PrepareExplode = new PrepareStateAI(
      this,
      new FmodAudioData("Actors/Enemies/Kamikaze/Prepare", transform, overlapDurationMin: 0),
      () => UnityEngine.Random.Range(prepareDistanceMin, prepareDistanceMax),
      durationPrepareState, 
      "Attack"
    );
    Explode = new DeathStateAI(
      this,
      new FmodAudioData("Actors/Enemies/Kamikaze/Attack", transform, overlapDurationMin: 0),
      "Attack2"
    );
    DamageState = new DamageState(
      this,
      new FmodAudioData("Actors/Enemies/Hitting", transform, overlapDurationMin: 0),
      new FmodAudioData("Actors/Enemies/Kamikaze/Damage", transform, overlapDurationMin: 0),
      durationDamageState, 
      "Damage"
    );
    // Retreat speed is the current speed divided by speedOffsetAfterDamageState; for example, a
    // speed of 6 with the default offset of 2 gives 3.
    AfterDamageState = new RetreatStateAI(
      this,
      new FmodAudioData("Actors/Enemies/Walking", transform, overlapDurationMin: 0),
      () => audioStepAfterDamageState,
      () => StatsManager.Speed.Value / speedOffsetAfterDamageState,
      () => durationAfterDamageState,
      "Retreat2",
      true,
      "Retreat"
    );

    StateDefault = FollowState;
    DamageStateDefault = DamageState;
    IdleStateDefault = IdleState;
    ComingStateDefault = ComingState;

    // Skip(1) drops the first emitted health value. Once health reaches zero or below, the
    // explosion starts 100 ms later instead of a plain death.
    StatsManager.Health.ObservableValue
      .Skip(1)
      .Where(health => health <= 0)
      .Delay(TimeSpan.FromMilliseconds(100))
      .Subscribe(_ => StateMachine.SetState(PrepareExplode))
      .AddTo(disposable);

    // Matches the exact DeathStateAI type, which Explode is, so reaching the explosion reports the
    // death.
    CurrentState
      .Where(x => x != null)
      .Where(x => x.GetType() == typeof(DeathStateAI))
      .Subscribe(_ => OnDied.OnNext(LastDamageData.Value))
      .AddTo(disposable);
    
    AddTransition(ComingState, IdleState, () => !ComingState.IsPerforming);
    AddTransition(IdleState, FollowState, () => Target.Value != null);
    // Detonation begins when the remaining path is within PrepareExplode's current stop distance.
    AddTransition(FollowState, PrepareExplode, () => Agent.isOnNavMesh && FollowState.HasPath && Agent.remainingDistance <= PrepareExplode.CurrentStopDistance);
    AddTransition(PrepareExplode, Explode, () => !PrepareExplode.IsPerforming);
    AddTransition(DamageState, AfterDamageState, () => !DamageState.IsPerforming);
    AddTransition(AfterDamageState, FollowState, () => !AfterDamageState.IsPerforming);
  }
  
  protected override bool IsChangeStateAllowed(State state)
  {
    // Returns false while preparing or exploding, whatever state is requested, so damage or other
    // switches cannot cut the detonation short.
    return CurrentState.Value != Explode && CurrentState.Value != PrepareExplode;
  }
}
