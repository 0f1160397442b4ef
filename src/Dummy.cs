/*
 * Drives a training-dummy enemy that waits idle near a start point, offers a training interaction
 * to the player, and chases and attacks after it takes damage. Trigger events and health changes
 * show or clear the interaction button through the UI manager, and the flags IsTraining and
 * IsFollowing gate both those events and the state transitions. A per-frame distance check, or a
 * delayed ReturnToStartPosition signal, sends the dummy back to its start transform.
 * ConfigureStates wires the transition graph Follow → Prepare → Attack → Retreat → Follow, with
 * damage and return branches, and begins in IdleState.
 */
using System;
using Models;
using UnityEngine;
using UniRx;
using Sirenix.Utilities;
using UniRx.Triggers;
using Zenject;
using InsaneScatterbrain.ScriptGraph;

public sealed class Dummy : EnemyStateBehaviour
{
  [SerializeField]
  private float audioStepIdleState;

  [SerializeField]
  private float audioStepFollowState = 0.5f;

  [SerializeField]
  private int accelerationFollowState = 8;

  /// <summary>
  /// Each emission forces a switch to ReturnState 500 ms later, whatever the distance or flags.
  /// </summary>
  public Subject<Unit> ReturnToStartPosition = new Subject<Unit>();

  [SerializeField]
  private UnityEngine.Transform startTransform;
  
  [SerializeField]
  private float audioStepReturnState = 0.5f;

  [SerializeField]
  private int accelerationReturnState;

  [SerializeField]
  private float stopDistancePrepareState = 0.8f;

  [SerializeField]
  private float durationPrepareState = 0.6f;

  [SerializeField]
  private int forceAttackState = 10;

  [SerializeField]
  private float durationAttackState = 0.3f;

  [SerializeField]
  private float audioStepRetreatState = 0.5f;

  [SerializeField]
  private float durationRetreatState = 1.5f;

  [SerializeField]
  private float durationDamageState = 0.3f;

  [SerializeField]
  private float audioStepAfterDamageState = 0.5f;

  [SerializeField]
  private int speedOffsetAfterDamageState = 2;

  [SerializeField]
  private float durationAfterDamageState = 0.3f;

  /// <summary>
  /// Found among the children in Awake, so Start can subscribe to its trigger events.
  /// </summary>
  public CircleCollider2D InteractionTrigger;
  public bool IsTraining = false;
  public bool IsFollowing = false;
  UIManager uiManager;
  TrainingManager trainingManager;
  /// <summary>
  /// Compared with a squared magnitude, so the real leash radius is about 1.73 units.
  /// </summary>
  private float sqrFollowingDistance = 3f;
  public IdleStateAI IdleState { get; private set; }
  public FollowStateAI FollowState { get; private set; }
  public FollowStateAI ReturnState { get; private set; }
  public PrepareStateAI PrepareState { get; private set; }
  public AttackStateAI AttackState { get; private set; }
  public RetreatStateAI RetreatState { get; private set; }
  public DamageState DamageState { get; private set; }
  public RetreatStateAI AfterDamageState { get; private set; }

  [Inject]
  private void Init(UIManager uiManager, TrainingManager trainingManager)
  {
    this.uiManager = uiManager;
    this.trainingManager = trainingManager;
  }
  
  protected override void Awake()
  {
    base.Awake();
    InteractionTrigger = GetComponentInChildren<CircleCollider2D>();
  }

  protected override void Start()
  {
    base.Start();
    
    // The button is offered only when the player enters while the dummy is idle and neither
    // training nor following.
    InteractionTrigger.OnTriggerEnter2DAsObservable()
      .Where(x => x.tag == "Player")
      .Where(_ => !IsTraining && !IsFollowing)
      .Where(_ => CurrentState.Value.GetType() == typeof(IdleStateAI))
      .Subscribe(_ =>
      {
        uiManager.SetInteractionButtonAction(() => { trainingManager.StartTraining(0); });
      })
      .AddTo(this);

    // Any of three events clears the button: the player leaving, the button being clicked, or a
    // later health change.
    InteractionTrigger.OnTriggerExit2DAsObservable()
      .Where(x => x.tag == "Player")
      .Select(_ => Unit.Default)
      .Merge(
        uiManager.InteractionButton.OnClickAsObservable(),
        StatsManager.Health.ObservableValue.Skip(1).Select(_ => Unit.Default)
        )
      .Subscribe(_ => { uiManager.RemoveInteractionButtonAction(); })
      .AddTo(this);
  }
  
  public override string GetVoiceSoundPath()
  {
    return "";
  }

  public override void ConfigureStates()
  {
    StateDefault = FollowState;
    DamageStateDefault = DamageState;
    RetreatStateDefault = RetreatState;
    
    // Skip(1) drops the first emitted health value, so any later change outside training makes the
    // dummy start following.
    StatsManager.Health.ObservableValue
      .Skip(1)
      .Where(_ => !IsTraining)
      .Subscribe(_ =>
      {
        IsFollowing = true;
      }).AddTo(this);
    
    // Each frame checks whether the dummy is beyond the leash while following or training. For
    // example, an offset of (1.5, 1) gives 2.25 + 1 = 3.25 > 3, so this is true.
    // DistinctUntilChanged fires only when that result flips, and the Where passes only true
    // values, so a return starts once per leash crossing.
    Observable.EveryUpdate()
      .Select(_ =>
        ((Vector2) transform.position - (Vector2) startTransform.position).sqrMagnitude > sqrFollowingDistance 
        && (IsFollowing || IsTraining)
      )
      .DistinctUntilChanged()
      .Merge(ReturnToStartPosition.Select(_ => true).Delay(TimeSpan.FromMilliseconds(500)))
      .Where(x => x)
      .Subscribe(_ =>
      {
        IsFollowing = false;
        StateMachine.SetState(ReturnState);
      })
      .AddTo(this);
    
    // The return path has ended once the agent is within 0.1 of its destination.
    Func<bool> IsIdling() => () => Agent.isOnNavMesh && ReturnState.HasPath && Agent.remainingDistance <= 0.1;
    // Preparation starts only while following, once the agent is within the prepare state's
    // current stop distance.
    Func<bool> IsPreparing() => () => Agent.isOnNavMesh && FollowState.HasPath &&
                                      Agent.remainingDistance <= PrepareState.CurrentStopDistance && IsFollowing;
    Func<bool> IsAttacking() => () => !PrepareState.IsPerforming;
    Func<bool> IsNotAttacking() => () => !AttackState.IsPerforming;
    Func<bool> IsNotRetreating() => () => !RetreatState.IsPerforming;
    Func<bool> IsNotAfterDamagingWithoutTraining() => () => !AfterDamageState.IsPerforming && !IsTraining;
    Func<bool> IsNotAfterDamagingWithTraining() => () => !AfterDamageState.IsPerforming && IsTraining;
    Func<bool> IsNotDamaging() => () => !DamageState.IsPerforming;

    // The first transition leaves idle once a health change sets IsFollowing.
    AddTransition(IdleState, FollowState, () => IsFollowing);
    AddTransition(FollowState, PrepareState, IsPreparing());
    AddTransition(PrepareState, AttackState, IsAttacking());
    AddTransition(AttackState, RetreatState, IsNotAttacking());
    AddTransition(RetreatState, FollowState, IsNotRetreating());
    AddTransition(ReturnState, IdleState, IsIdling());
    // While returning, a new health change sets IsFollowing again and sends the dummy back to the
    // chase.
    AddTransition(ReturnState, FollowState, () => IsFollowing);
    AddTransition(DamageState, AfterDamageState, IsNotDamaging());
    // After recovering from damage, the dummy resumes the chase outside training but goes idle
    // during training.
    AddTransition(AfterDamageState, FollowState, IsNotAfterDamagingWithoutTraining());
    AddTransition(AfterDamageState, IdleState, IsNotAfterDamagingWithTraining());
    
    // Set last so the machine begins idle after every transition is registered.
    StateMachine.SetState(IdleState);
  }
}
