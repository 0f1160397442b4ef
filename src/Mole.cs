/*
 * Configures a mole enemy as a state machine that hides underground, tunnels toward or away from
 * its target, surfaces, lunges, and then escapes toward a random spawn point. ConfigureStates
 * builds every state object from the serialized tuning fields, sets the defaults, wires UniRx
 * subscriptions that react to state and health changes, and registers the transition conditions.
 * Two captured locals, followTime and preAttackTime, are written by state-entry subscriptions and
 * read by transition lambdas, so each timer restarts whenever its state is entered. In an
 * underground state the mole cannot be targeted or damaged, and it only loses health to bleeding,
 * fire or curse effects.
 */
using Models;
using System;
using System.Linq;
using UniRx;
using UnityEngine;
using Random = UnityEngine.Random;

public sealed class Mole : EnemyStateBehaviour
{
    [SerializeField] private float durationComingState = 0.54f;
    [SerializeField] private int stopDistanceComingState;
    [SerializeField] private float audioStepIdleState;
    [SerializeField] private float audioStepAfterDamageState;
    [SerializeField] private float audioStepWaitingState = 0.4f;
    [SerializeField] private float durationHideState = 0.25f;
    [SerializeField] private float durationAppearState = 0.25f;
    [SerializeField] private float durationAfterAttackState = 0.25f;
    [SerializeField] private float audioStepFollowState = 1f;
    [SerializeField] private int accelerationFollowState = 8;
    [SerializeField] private float audioStepRetreatOrFollowState = 0.5f;
    [SerializeField] private int accelerationRetreatOrFollowState = 8;
    [SerializeField] private float audioStepPreAttackState = 0.5f;
    [SerializeField] private int accelerationPreAttackState = 8;
    [SerializeField] private float audioStepEscapeState = 1f;
    [SerializeField] private int accelerationEscapeState = 8;
    [SerializeField] private float stopDistancePrepareState = 0.25f;
    [SerializeField] private float durationPrepareState = 0.3f;
    [SerializeField] private int forceAttackState = 3;
    [SerializeField] private float durationAttackState = 0.3f;
    [SerializeField] private int attackPointOffsetAttackState = 8;
    [SerializeField] private float audioStepRetreatState = 0.5f;
    [SerializeField] private float durationDamageState = 0.3f;
    /// <summary>
    /// True when no state is set yet or when the current state id is in immuneStateIds. That array
    /// is filled in ConfigureStates, so this must not be read with a non-null state before
    /// ConfigureStates has run.
    /// </summary>
    private bool isImmunity => CurrentState.Value == null || immuneStateIds.Contains(CurrentState.Value.Id);
    private string[] immuneStateIds;
    /// <summary>
    /// These effect-driven sources still pass IsChangingHealthAllowed while the mole is immune, so
    /// they keep changing health underground.
    /// </summary>
    private Models.DamageSource[] AllowedSources = { Models.DamageSource.BleedingEffect, Models.DamageSource.FireEffect, Models.DamageSource.CurseEffect };

    private const float attackSpeedModifier = 3f;
    private const float stopDistanceModifier = 1.5f;

    /// <summary>
    /// Both the immunity rule and the base rule must pass. When the mole is immune, health changes
    /// only if LastDamageData reports one of AllowedSources.
    /// </summary>
    public override bool IsChangingHealthAllowed(float value) => (!isImmunity || AllowedSources.Contains(LastDamageData.Value.StatDamageSource)) && base.IsChangingHealthAllowed(value);
    public ComingStateAI ComingState { get; private set; }
    public IdleStateAI IdleState { get; private set; }
    public IdleStateAI AfterDamageState { get; private set; }
    public IdleStateAI WaitingState { get; private set; }
    public AdditionalStateAI HideState { get; private set; }
    public AdditionalStateAI AppearState { get; private set; }
    public AdditionalStateAI AfterAttackState { get; private set; }
    public FollowStateAI FollowState { get; private set; }
    public FollowStateAI RetreatOrFollowState { get; private set; }
    public FollowStateAI PreAttackState { get; private set; }
    public FollowStateAI EscapeState { get; private set; }
    public PrepareStateAI PrepareState { get; private set; }
    public AttackStateAI AttackState { get; private set; }
    public RetreatStateAI RetreatState { get; private set; }
    public DamageState DamageState { get; private set; }
    public DeathStateAI DeathState { get; private set; }

    public override string GetVoiceSoundPath() => "Actors/Enemies/Mole/Damage";

    public override void ConfigureStates()
    {
        ComingState = new ComingStateAI(this,
            new FmodAudioData("Actors/Enemies/Mole/Coming", transform),
            () => stopDistanceComingState, durationComingState, "Coming");
        IdleState = new IdleStateAI(this, null,
            audioStep: () => audioStepIdleState,
            id: "Idle");
        // These Idle variants reuse the Idle animator id but keep distinct ids, so transitions and
        // the immunity list can tell them apart while they share one animation.
        AfterDamageState = new IdleStateAI(this, null,
            audioStep: () => audioStepAfterDamageState,
            id: "Idle2",
            animatorId: "Idle");
        WaitingState = new IdleStateAI(this, null,
            audioStep: () => audioStepWaitingState,
            id: "Idle3",
            animatorId: "Idle");
        HideState = new AdditionalStateAI(this,
            audioData: new FmodAudioData("Actors/Enemies/Mole/Down", transform),
            duration: durationHideState, id: "Additional",
            audioData2: new FmodAudioData("Actors/Enemies/Mole/GroundDown", transform));
        AppearState = new AdditionalStateAI(this,
            audioData: new FmodAudioData("Actors/Enemies/Mole/Up", transform),
            duration: durationAppearState, id: "Additional2",
            audioData2: new FmodAudioData("Actors/Enemies/Mole/GroundUp", transform));
        AfterAttackState = new AdditionalStateAI(this, new FmodAudioData("Actors/Enemies/Mole/GroundDown", transform),
            durationAfterAttackState,
            "Additional4");
        // The random sound is picked once, when this line runs, so the state keeps that choice
        // until ConfigureStates builds it again.
        FollowState = new FollowStateAI(this,
            new FmodAudioData(new[] { "Actors/Enemies/Mole/GroundDown", "Actors/Enemies/Mole/GroundUp" }
                .GetRandomElement(), transform),
            () => audioStepFollowState, () => accelerationFollowState, "Walking");
        RetreatOrFollowState = new FollowStateAI(this, null, () => audioStepRetreatOrFollowState,
            () => accelerationRetreatOrFollowState,
            "Walking2", animatorId: "Walking");
        // Closes in at three times the live stat speed, so a speed of 2 gives 6, and plays a
        // looping pre-attack sound on top of the movement sound.
        PreAttackState = new FollowStateAI(this,
            new FmodAudioData(new[] { "Actors/Enemies/Mole/GroundDown", "Actors/Enemies/Mole/GroundUp" }
                .GetRandomElement(), transform), () => audioStepPreAttackState,
            () => accelerationPreAttackState, "Additional3",
            speed: () => StatsManager.Speed.Value * attackSpeedModifier,
            audioDataLoop: new FmodAudioData("Actors/Enemies/Mole/PreAttack", transform));
        // The destination is a random spawn point. The integer overload of Random.Range excludes
        // its upper bound, so the index stays inside the array.
        EscapeState = new FollowStateAI(this,
            new FmodAudioData(new[] { "Actors/Enemies/Mole/GroundDown", "Actors/Enemies/Mole/GroundUp" }
                .GetRandomElement(), transform), () => audioStepEscapeState,
            () => accelerationEscapeState, "Walking3", () => spawnPoints[Random.Range(0, spawnPoints.Length)],
            animatorId: "Walking");
        PrepareState = new PrepareStateAI(this,
            new FmodAudioData("Actors/Enemies/Mole/Prepare", transform),
            () => stopDistancePrepareState, durationPrepareState,
            "Prepare");
        // The direction is recomputed from the target's current position each time the delegate is
        // read, then normalized to unit length.
        AttackState = new AttackStateAI(this,
            null,
            new FmodAudioData("Actors/Enemies/Mole/Attack", transform),
            () => (Target.Value.position - transform.position).normalized,
            forceAttackState, durationAttackState, "Attack",
            attackPointOffset: attackPointOffsetAttackState);
        // Speed follows the live stat value. The last delegate yields a new random float between 1
        // and 3 each time it is read.
        RetreatState = new RetreatStateAI(this,
            new FmodAudioData(new[] { "Actors/Enemies/Mole/GroundDown", "Actors/Enemies/Mole/GroundUp" }
                .GetRandomElement(), transform),
            () => audioStepRetreatState,
            () => StatsManager.Speed.Value, () => Random.Range(1f, 3f), "Retreat");
        DamageState = new DamageState(this,
            new FmodAudioData("Actors/Enemies/Hitting", transform),
            new FmodAudioData("Actors/Enemies/Mole/Damage", transform),
            durationDamageState);
        DeathState = new DeathStateAI(this,
            new FmodAudioData("Actors/Enemies/Mole/Death", transform));

        StateDefault = FollowState;
        DamageStateDefault = DamageState;
        RetreatStateDefault = RetreatState;
        IdleStateDefault = IdleState;
        ComingStateDefault = ComingState;

        var followTime = 0f;
        var preAttackTime = 0f;
        // Ids of the three underground movement states. Entering any of them makes isImmunity
        // true.
        immuneStateIds = new[] { FollowState.Id, EscapeState.Id, RetreatState.Id };
        // Skip(1) ignores the value present at subscription, so only a later drop to zero or below
        // leads to death, after a 100 ms delay.
        StatsManager.Health.ObservableValue.Skip(1).Where(health => health <= 0)
            .Delay(TimeSpan.FromMilliseconds(100)).Subscribe(_ => { StateMachine.SetState(DeathState); })
            .AddTo(disposable);
        // Entering Hide or Prepare restarts the timer read by the Follow to Appear transition.
        // Hide leads through RetreatOrFollow into Follow, so that clock runs from the dive rather
        // than from the start of Follow.
        CurrentState.Where(state => state == HideState || state == PrepareState).Subscribe(_ =>
        {
            var duration = Random.Range(2, 3);
            followTime = Time.time + duration;
        }).AddTo(disposable);
        // PreAttack lasts at most one second before the timeout transition forces the attack.
        CurrentState.Where(state => state == PreAttackState).Subscribe(_ => { preAttackTime = Time.time + 1; })
            .AddTo(disposable);
        // Runs on every state change, so targeting, damage, the health bar and the physics layer
        // all track isImmunity. This moves the underground states onto the Default layer.
        CurrentState.Subscribe(state =>
        {
            IsTargetable = !isImmunity;
            IsDamagable = !isImmunity;
            UiActorManager.SetHealthSliderVisibility(!isImmunity);
            gameObject.layer = LayerMask.NameToLayer(isImmunity ? "Default" : "Enemy");
        }).AddTo(disposable);

        AddTransition(ComingState, IdleState, () => !ComingState.IsPerforming);
        AddTransition(IdleState, WaitingState, () => Target.Value != null);
        // The distance minus 0.5 must lie between the prepare stop distance and that distance plus
        // 1.5, after at least 0.5 s of waiting. With a stop distance of 0.25 and the target 1.5
        // units away, the value 1.0 falls inside 0.25 to 1.75, so the mole prepares.
        AddTransition(WaitingState, PrepareState, () =>
        {
            var distance = (Target.Value.position - transform.position).magnitude - 0.5f;
            return distance >= PrepareState.CurrentStopDistance &&
                   distance <= PrepareState.CurrentStopDistance + stopDistanceModifier &&
                   Time.time > WaitingState.StartTime + 0.5f;
        });
        // This is the complement of the Prepare band, checked only after 1 s, so a target inside
        // the band takes the earlier Prepare transition. With the target 3 units away, the value
        // 2.5 exceeds 1.75 and the mole hides.
        AddTransition(WaitingState, HideState, () =>
        {
            var distance = (Target.Value.position - transform.position).magnitude - 0.5f;
            return (distance < PrepareState.CurrentStopDistance ||
                    distance > PrepareState.CurrentStopDistance + stopDistanceModifier) &&
                   Time.time > WaitingState.StartTime + 1;
        });
        AddTransition(HideState, RetreatOrFollowState, () => !HideState.IsPerforming);
        // Underground, a target beyond the band sends the mole after it, and one closer than the
        // stop distance sends it into retreat. Inside the band neither condition holds, and a
        // missing target satisfies neither.
        AddTransition(RetreatOrFollowState, FollowState, () =>
        {
            if (Target.Value != null)
                return (Target.Value.position - transform.position).magnitude - 0.5f >
                    PrepareState.CurrentStopDistance + stopDistanceModifier;
            return false;
        });
        AddTransition(RetreatOrFollowState, RetreatState, () =>
        {
            if (Target.Value != null)
                return (Target.Value.position - transform.position).magnitude - 0.5f <
                    PrepareState.CurrentStopDistance;
            return false;
        });
        AddTransition(RetreatState, AppearState, () => !RetreatState.IsPerforming);
        // followTime is set by the Hide/Prepare subscription above.
        AddTransition(FollowState, AppearState, () => Time.time > followTime);
        AddTransition(AppearState, IdleState, () => !AppearState.IsPerforming);
        AddTransition(PrepareState, PreAttackState, () => !PrepareState.IsPerforming);
        AddTransition(PreAttackState, AttackState, () => Time.time > preAttackTime);
        // A second exit from PreAttack attacks early once the planar distance, with Z ignored and
        // reduced by 0.3, reaches the prepare stop distance.
        AddTransition(PreAttackState, AttackState,
            () => (Target.Value.position.ResetZAxis() - transform.position.ResetZAxis()).magnitude - 0.3f <=
                PrepareState.CurrentStopDistance);
        AddTransition(AttackState, AfterAttackState, () => !AttackState.IsPerforming);
        AddTransition(AfterAttackState, EscapeState, () => !AfterAttackState.IsPerforming);
        // Leaves Escape when the spawn point is reached or after 2 s, whichever comes first.
        AddTransition(EscapeState, IdleState, () => EscapeState.IsTargetReached || Time.time > EscapeState.StartTime + 2);
        AddTransition(DamageState, AfterDamageState, () => !DamageState.IsPerforming);
        // After being hit, the mole waits 0.1 s and then dives, which re-enters the immune
        // underground cycle.
        AddTransition(AfterDamageState, HideState, () => Time.time > AfterDamageState.StartTime + 0.1);
    }
}
