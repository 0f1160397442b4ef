/*
 * Builds the Imp enemy's state machine. ConfigureStates creates each state with its sound event,
 * animator id and tuning, fills the base class's default state slots, and wires guarded
 * transitions between the states. After arriving and idling, the imp follows its target. At mid
 * range it runs two teleport states in sequence and is moved beside the target as the second
 * begins. At close range it prepares, lunges and retreats. Damage leads through a short retreat
 * back to idle, and a health subscription forces the death state. Most tuning is passed as
 * lambdas, so each state reads the serialized field at the moment it asks.
 */
using System;
using Managers;
using UniRx;
using UnityEngine;

public sealed class Imp : EnemyStateBehaviour
{
    [SerializeField] private float durationComingState = 0.54f;
    [SerializeField] private int stopDistanceComingState;

    [SerializeField] private float audioStepIdleState;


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

    [SerializeField] private float durationOfAppearing = 1f;

    /// <summary>
    /// A teleport starts only while the distance to the target is strictly between these two
    /// values. With 3 and 4, a distance of 3.5 qualifies, while exactly 3 or exactly 4 does not.
    /// </summary>
    [SerializeField] private float minDistanceForTeleportation = 3f;
    [SerializeField] private float maxDistanceForTeleportation = 4f;
    /// <summary>
    /// The random direction is normalized, so the imp reappears exactly this far from the target's
    /// converted position rather than anywhere inside the circle.
    /// </summary>
    [SerializeField] private float teleportRadiusDistance = 1f;
    
    protected override bool canWaterInteraction => false;
    public ComingStateAI ComingState { get; private set; }
    public IdleStateAI IdleState { get; private set; }

    public FollowStateAI FollowState { get; private set; }

    public PrepareStateAI PrepareState { get; private set; }

    public AttackStateAI AttackState { get; private set; }

    public RetreatStateAI RetreatState { get; private set; }

    public DamageState DamageState { get; private set; }
    public RetreatStateAI AfterDamageState { get; private set; }
    public DeathStateAI DeathState { get; private set; }
    public AdditionalStateAI TeleportStateIn { get; private set; }
    public AdditionalStateAI TeleportStateOut { get; private set; }

    public override string GetVoiceSoundPath()
    {
        return "Actors/Enemies/Imp/Damage";
    }

    public override void ConfigureStates()
    {
        ComingState = new ComingStateAI(this, new Models.FmodAudioData("Actors/Enemies/Imp/Coming", transform), () => stopDistanceComingState, durationComingState, "Coming");

        IdleState = new IdleStateAI(this, null, () => audioStepIdleState, "Idle");

        FollowState = new FollowStateAI(this, new Models.FmodAudioData("Actors/Enemies/Walking", transform), () => audioStepFollowState, () => accelerationFollowState, "Walking", () => Target.Value);

        // The stop-distance supplier draws a new random value between 1 and 1.3 each time it is
        // called.
        PrepareState = new PrepareStateAI(this, new Models.FmodAudioData("Actors/Enemies/Imp/Prepare", transform), () => UnityEngine.Random.Range(1f, 1.3f), duration: durationPrepareState, animatorId: "Prepare");

        // The lunge direction is read from PrepareState.LastDirection when AttackState asks for
        // it. The only way into AttackState is the Prepare-to-Attack transition, so the direction
        // comes from the preparation that just ended.
        AttackState = new AttackStateAI(this, commonAudioData: null, voiceAudioData: new Models.FmodAudioData("Actors/Enemies/Imp/Attack", transform), direction: () => PrepareState.LastDirection, force: forceAttackState, duration: durationAttackState, id: "Attack");

        // Retreat speed is the current stat speed divided by the offset, so a speed of 6 with
        // offset 2 gives 3. The offset must stay nonzero. Duration is drawn at random between 0.5
        // and 1.5 on each call.
        RetreatState = new RetreatStateAI(this,
            new Models.FmodAudioData("Actors/Enemies/Walking", transform),
            () => audioStepRetreatState,
            () => StatsManager.Speed.Value / speedOffsetRetreatState,
            () => UnityEngine.Random.Range(0.5f, 1.5f),
            "Retreat", true);

        DamageState = new DamageState(this, new Models.FmodAudioData("Actors/Enemies/Hitting", transform),
            new Models.FmodAudioData("Actors/Enemies/Imp/Damage", transform), durationDamageState, "Damage");

        // This reuses RetreatStateAI with a fixed duration. Its state id "Retreat2" keeps it
        // distinct from RetreatState while both share the "Retreat" animator clip.
        AfterDamageState = new RetreatStateAI(this,
            new Models.FmodAudioData("Actors/Enemies/Walking", transform),
            () => audioStepAfterDamageState,
            () => StatsManager.Speed.Value / speedOffsetAfterDamageState,
            () => durationAfterDamageState,
            "Retreat2", animatorId: "Retreat");

        DeathState = new DeathStateAI(this, new Models.FmodAudioData("Actors/Enemies/Imp/Death", transform));

        TeleportStateIn = new AdditionalStateAI(this, new Models.FmodAudioData("Actors/Enemies/Imp/Coming", transform), durationOfAppearing, "Additional2");
        
        TeleportStateOut = new AdditionalStateAI(this, new Models.FmodAudioData("Actors/Enemies/Imp/Hiding", transform), durationOfAppearing, "Additional");


        StateDefault = FollowState;
        DamageStateDefault = DamageState;
        RetreatStateDefault = RetreatState;
        IdleStateDefault = IdleState;
        ComingStateDefault = ComingState;

        // Skip(1) ignores the first value the stream emits, and only non-positive health passes.
        // The death state is then entered after a 100 ms delay, and the subscription is released
        // through disposable.
        StatsManager.Health.ObservableValue
            .Skip(1)
            .Where(health => health <= 0)
            .Delay(TimeSpan.FromMilliseconds(100))
            .Subscribe(a =>
            {
                StateMachine.SetState(DeathState);
            })
            .AddTo(disposable);


        CurrentState.Where(state => state == TeleportStateOut).Subscribe(a =>
        {
            // Runs on entry into TeleportStateOut, moving the imp onto a circle of
            // teleportRadiusDistance around the target.
            transform.position = (MyVector.ToVector2(Target.Value.transform.position) + UnityEngine.Random.insideUnitCircle.normalized * teleportRadiusDistance);
        }).AddTo(disposable);

        // переходит в следующее состояние после окончании времени выполнения текущего состояния
        AddTransition(
            ComingState,
            IdleState,
            () => !ComingState.IsPerforming);

        AddTransition(
            IdleState,
            FollowState,
            () => Target.Value != null);

        // The guard requires both teleport states to be idle, so a new teleport cannot begin while
        // the previous one is still running.
        AddTransition(
            FollowState,
            TeleportStateIn,
            () => Target?.Value != null && TeleportStateIn.IsPerforming == false && TeleportStateOut.IsPerforming == false && (Target.Value.position - transform.position).magnitude < maxDistanceForTeleportation && (Target.Value.position - transform.position).magnitude > minDistanceForTeleportation);

        AddTransition(
            TeleportStateIn,
            TeleportStateOut,
            () => !TeleportStateIn.IsPerforming);

        // Following resumes only after both teleport states have finished.
        AddTransition(
            TeleportStateOut,
            FollowState,
            () => TeleportStateIn.IsPerforming == false && TeleportStateOut.IsPerforming == false);


        // remainingDistance is read only when the agent is on the NavMesh. Off the mesh the guard
        // returns false, because Unity reports an error when an agent that is not on a NavMesh is
        // queried.
        AddTransition(
            FollowState,
            PrepareState,
            () =>  Agent.isOnNavMesh ? FollowState.HasPath && Agent.remainingDistance <= PrepareState.CurrentStopDistance : false);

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
            FollowState,
            () => !RetreatState.IsPerforming);
        
        AddTransition(
            DamageState,
            AfterDamageState,
            () => !DamageState.IsPerforming
        );
        
        // The damage chain ends in Idle rather than Follow. Idle then hands back to FollowState as
        // soon as a target is set.
        AddTransition(
            AfterDamageState,
            IdleState,
            () => !AfterDamageState.IsPerforming
        );
    }
}
