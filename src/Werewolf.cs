/*
 * Builds the werewolf enemy's two-phase state machine. ConfigureStates creates every state object
 * with its audio, timings and forces, sets the first-phase defaults, subscribes to state and
 * health changes, and then registers guarded transitions. Each guard but one checks the phase
 * field, so one set of transitions works before the health-driven switch to phase 1 and another
 * after it. Two counters, shared between the subscriptions and the guards, decide when escapes and
 * cries become possible. Entering CryState applies a buff effect to nearby enemies through
 * AddWerewolfBufEffect.
 */
using System;
using System.Linq;
using UniRx;
using UnityEngine;
using Random = UnityEngine.Random;

/// <summary>
/// Each state property is assigned once in ConfigureStates and tuned by the serialized fields; the
/// Stay states are mostly guarded for phase 0 and the Fours states mostly for phase 1.
/// </summary>
public sealed class Werewolf : EnemyStateBehaviour
{
    /// <summary>
    /// escapeCounter counts entries into AttackStayState, AttackJumpStayState and DamageStayState,
    /// but only while it is below maxEscapeCounter; entering either escape state sets it back to 0.
    /// Example: attack gives 1, damage gives 2, and a further attack leaves it at 2, which lets the
    /// next attack or retreat pick an escape.
    /// </summary>
    private const int maxEscapeCounter = 2; private int escapeCounter = 0;
    /// <summary>
    /// cryCounter counts entries into EscapeFoursState while below 3; at 3, reaching the escape
    /// target may lead to CryState, and entering CryState resets it to 0.
    /// </summary>
    private const int maxCryCounter = 3; private int cryCounter = 0;
    /// <summary>
    /// 0 during the first phase and set to 1 once by the half-health subscription; the death
    /// subscription and every transition guard except the one out of DamageStayState read it.
    /// </summary>
    private readonly IntReactiveProperty phase = new IntReactiveProperty(0);
    /// <summary>
    /// Values wrapped in lambdas below (stop distances, audio steps, speeds, accelerations) are
    /// re-read each time a state calls the lambda, while durations and forces passed directly are
    /// copied into the state when ConfigureStates runs.
    /// </summary>
    [SerializeField, Space] private int stopDistanceComingStayState = 50;
    public ComingStateAI ComingStayState { get; private set; }
    [SerializeField] private float audioStepIdleStayState = 0.2f;
    public IdleStateAI IdleStayState { get; private set; }
    [SerializeField] private float audioStepGetUpState = 0.4f;
    public IdleStateAI GetUpState { get; private set; }
    public PrepareStateAI PrepareStayState { get; private set; }
    public PrepareStateAI PrepareJumpStayState { get; private set; }
    public FollowStateAI FollowStayState { get; private set; }
    public FollowStateAI EscapeStayState { get; private set; }
    public AttackStateAI AttackStayState { get; private set; }
    public AttackStateAI AttackJumpStayState { get; private set; }
    public RetreatStateAI RetreatStayState { get; private set; }
    public DamageState DamageStayState { get; private set; }
    public DeathStateAI DeathStayState { get; private set; }
    public IdleStateAI IdleFoursState { get; private set; }
    public AdditionalStateAI PhaseState { get; private set; }
    public AdditionalStateAI CryState { get; private set; }
    public FollowStateAI FollowFoursState { get; private set; }
    public FollowStateAI EscapeFoursState { get; private set; }
    public PrepareStateAI PrepareFoursState { get; private set; }
    public PrepareStateAI AfterDamageFoursState { get; private set; }
    public AttackStateAI AttackFoursState { get; private set; }
    public AttackStateAI CounterAttackFoursState { get; private set; }
    public JumpBackStateAI JumpBackFoursState { get; private set; }
    public DamageState DamageFoursState { get; private set; }
    public DeathStateAI DeathFoursState { get; private set; }
    /// <summary>
    /// The four buff values go into every WerewolfEffect built in AddWerewolfBufEffect: lifeTimeBuf
    /// inside the effect's Data, the other three as separate arguments.
    /// </summary>
    [SerializeField, Header("Cry Buf")] private float speedBuf = 0.2f;
    [SerializeField] private float damageBuf = 0.2f;
    [SerializeField] private float defenceBuf = 0.2f;
    [SerializeField] private float lifeTimeBuf = 5;
    [SerializeField] private float durationComingStayState = 0.55f;
    [SerializeField] private float durationPrepareStayState = 0.3f;
    [SerializeField] private float stopDistancePrepareJumpStayState = 2.5f;
    [SerializeField] private float durationPrepareJumpStayState = 0.3f;
    [SerializeField] private float audioStepFollowStayState = 0.6f;
    [SerializeField] private int accelerationFollowStayState = 6;
    [SerializeField] private float audioStepEscapeStayState = 0.4f;
    [SerializeField] private int speedOffsetEscapeStayState = 3;
    [SerializeField] private int accelerationEscapeStayState = 5;
    [SerializeField] private int forceAttackStayState = 14;
    [SerializeField] private float durationAttackStayState = 0.35f;
    [SerializeField] private float attackPointOffsetAttackStayState = 5;
    [SerializeField] private int forceAttackJumpStayState = 100;
    [SerializeField] private float durationAttackJumpStayState = 0.55f;
    [SerializeField] private float attackPointOffsetAttackJumpStayState = 10;
    [SerializeField] private int forceReduceAttackJumpStayState = 3;
    [SerializeField] private float audioStepRetreatStayState = 0.6f;
    [SerializeField] private int speedRetreatStayState = 1;
    [SerializeField] private float durationDamageStayState = 0.3f;
    [SerializeField] private float durationPhaseState = 1.4f;
    [SerializeField] private float durationCryState = 1.4f;
    [SerializeField] private float audioStepFollowFoursState = 0.35f;
    [SerializeField] private int speedFollowFoursState = 4;
    [SerializeField] private int accelerationFollowFoursState = 7;
    [SerializeField] private float audioStepEscapeFoursState = 0.35f;
    [SerializeField] private int speedOffsetEscapeFoursState = 4;
    [SerializeField] private int accelerationEscapeFoursState = 7;
    [SerializeField] private float stopDistancePrepareFoursState = 1.5f;
    [SerializeField] private float durationPrepareFoursState = 0.2f;
    [SerializeField] private float stopDistanceAfterDamageFoursState = 1.5f;
    [SerializeField] private float durationAfterDamageFoursState = 0.2f;
    [SerializeField] private int forceAttackFoursState = 8;
    [SerializeField] private float durationAttackFoursState = 0.35f;
    [SerializeField] private int forceCounterAttackFoursState = 13;
    [SerializeField] private float durationCounterAttackFoursState = 0.35f;
    [SerializeField] private float attackPointOffsetCounterAttackFoursState = 8;
    [SerializeField] private int forceJumpBackFoursState = 60;
    [SerializeField] private float durationJumpBackFoursState = 0.5f;
    [SerializeField] private float forceReduceJumpBackFoursState = 3;
    [SerializeField] private float durationDamageFoursState = 0.3f;

    /// <summary>
    /// Returns the same path that DamageStayState and DamageFoursState use for their voice audio.
    /// </summary>
    public override string GetVoiceSoundPath() =>
        "Actors/Enemies/Werewolf/Damage";

    /// <summary>
    /// The states are created first because the default assignments, subscriptions and guards
    /// further down all refer to them; every subscription is added to disposable.
    /// </summary>
    public override void ConfigureStates()
    {
        // Entry state, stopping at stopDistanceComingStayState (50 by default); once it stops
        // performing, the phase-0 guard moves on to IdleStayState.
        ComingStayState = new ComingStateAI(
            context: this,
            audioData: new Models.FmodAudioData(path: "Actors/Enemies/Werewolf/Coming",
                transform: transform),
            stopDistance: () => stopDistanceComingStayState,
            duration: durationComingStayState
        );

        IdleStayState = new IdleStateAI(
            context: this,
            audioDataShot: null,
            audioStep: () => audioStepIdleStayState,
            id: "Idle"
        );

        // GetUpState reuses IdleStateAI under id "Additional2" and is left by time, 0.2 s after
        // its StartTime, rather than by IsPerforming.
        GetUpState = new IdleStateAI(
            context: this,
            audioDataShot: null,
            audioStep: () => audioStepGetUpState,
            id: "Additional2"
        );

        // The stop distance lambda yields a float from 1.5 to 2, while the jump route requires a
        // remaining distance above 2, so for a value from this lambda the two prepare guards never
        // accept the same distance.
        PrepareStayState = new PrepareStateAI(
            context: this,
            audioData: new Models.FmodAudioData(path: "Actors/Enemies/Werewolf/Prepare",
                transform: transform),
            stopDistance: () => Random.Range(1.5f, 2),
            duration: durationPrepareStayState,
            id: "Prepare3"
        );

        // Covers remaining distances above 2 and up to 2.5 by default: 2.3 passes the jump guard,
        // while 1.8 fails it and can only lead to PrepareStayState.
        PrepareJumpStayState = new PrepareStateAI(
            context: this,
            audioData: new Models.FmodAudioData(path: "Actors/Enemies/Werewolf/Prepare",
                transform: transform),
            stopDistance: () => stopDistancePrepareJumpStayState,
            duration: durationPrepareJumpStayState,
            id: "Prepare"
        );

        // First-phase default; its id "Walking" is the value both phase-0 prepare guards compare
        // against the current state's Id.
        FollowStayState = new FollowStateAI(
            context: this,
            stepAudioDataShot: new Models.FmodAudioData(path: "Actors/Enemies/Walking",
                transform: transform),
            audioStep: () => audioStepFollowStayState,
            acceleration: () => accelerationFollowStayState,
            id: "Walking"
        );

        // Picks a spawn point with Unity's integer Random.Range, whose upper bound is exclusive,
        // so any index from 0 to Length-1; spawnPoints must be non-empty or the indexing throws.
        // Speed is the stat speed times 3 by default, e.g. 2 gives 6.
        EscapeStayState = new FollowStateAI(
            context: this,
            stepAudioDataShot: new Models.FmodAudioData(path: "Actors/Enemies/Walking",
                transform: transform),
            audioStep: () => audioStepEscapeStayState,
            acceleration: () => accelerationEscapeStayState,
            id: "Walking3",
            target: () => spawnPoints[Random.Range(0, spawnPoints.Length)],
            speed: () => StatsManager.Speed.Value * speedOffsetEscapeStayState,
            animatorId: "Walking2"
        );

        // Reads PrepareStayState.LastDirection when called, so the push follows the direction left
        // by the prepare state that leads here; Impulse applies the force as one instant push.
        AttackStayState = new AttackStateAI(
            context: this,
            commonAudioData: null,
            voiceAudioData: new Models.FmodAudioData(path: "Actors/Enemies/Werewolf/Attack",
                transform: transform),
            direction: () => PrepareStayState.LastDirection,
            force: forceAttackStayState,
            duration: durationAttackStayState,
            id: "Attack3",
            attackPointOffset: attackPointOffsetAttackStayState,
            forceMode: ForceMode2D.Impulse
        );

        // The jump attack uses ForceMode2D.Force, a continuous force rather than an instant
        // impulse, with force 100 by default against 14 for the plain attack, plus a forceReduce
        // value.
        AttackJumpStayState = new AttackStateAI(
            context: this,
            commonAudioData: null,
            voiceAudioData: new Models.FmodAudioData(path: "Actors/Enemies/Werewolf/Attack",
                transform: transform),
            direction: () => PrepareJumpStayState.LastDirection,
            force: forceAttackJumpStayState,
            duration: durationAttackJumpStayState,
            id: "Attack",
            attackPointOffset: attackPointOffsetAttackJumpStayState,
            forceMode: ForceMode2D.Force,
            forceReduce: forceReduceAttackJumpStayState
        );

        // Retreat length is drawn from 0.5 to 1.5 seconds each time the duration lambda is called;
        // speed stays at speedRetreatStayState.
        RetreatStayState = new RetreatStateAI(
            context: this,
            audioData: new Models.FmodAudioData(path: "Actors/Enemies/Walking",
                transform: transform),
            audioStep: () => audioStepRetreatStayState,
            speed: () => speedRetreatStayState,
            duration: () => Random.Range(0.5f, 1.5f),
            id: "Retreat"
        );

        // Initial DamageStateDefault; once it stops performing it returns to FollowStayState.
        DamageStayState = new DamageState(
            context: this,
            hitAudioData: new Models.FmodAudioData(path: "Actors/Enemies/Hitting",
                transform: transform),
            voiceAudioData: new Models.FmodAudioData(path: "Actors/Enemies/Werewolf/Damage",
                transform: transform),
            duration: durationDamageStayState,
            id: "Damage"
        );

        // Picked by the death subscription when phase is still 0 at the moment the delayed check
        // fires.
        DeathStayState = new DeathStateAI(
            context: this,
            audioData: new Models.FmodAudioData(path: "Actors/Enemies/Werewolf/Death",
                transform: transform),
            id: "Death"
        );

        // Idle with audioStep 0; in phase 0 it is reached from EscapeStayState and waits 1 s, in
        // phase 1 the phase switch enters it and its guard leaves at once for FollowFoursState.
        IdleFoursState = new IdleStateAI(
            context: this,
            audioDataShot: null,
            audioStep: () => 0,
            id: "Idle2"
        );

        // Shares CryState's audio and animator id "Additional" under its own id "Additional3"; its
        // guard moves to FollowFoursState or EscapeFoursState only in phase 1.
        PhaseState = new AdditionalStateAI(
            context: this,
            audioData: new Models.FmodAudioData(path: "Actors/Enemies/Werewolf/Cry",
                transform: transform),
            duration: durationPhaseState,
            id: "Additional3",
            animatorId: "Additional"
        );

        // Entering this state fires the buff subscription; it is left for GetUpState in phase 0 or
        // FollowFoursState in phase 1.
        CryState = new AdditionalStateAI(
            context: this,
            audioData: new Models.FmodAudioData(path: "Actors/Enemies/Werewolf/Cry",
                transform: transform),
            duration: durationCryState,
            id: "Additional"
        );

        // Phase-1 default; speed is the stat speed times 4 by default, and id "Walking2" is what
        // the phase-1 prepare guard checks.
        FollowFoursState = new FollowStateAI(
            context: this,
            stepAudioDataShot: new Models.FmodAudioData(path: "Actors/Enemies/Walking",
                transform: transform),
            audioStep: () => audioStepFollowFoursState,
            acceleration: () => accelerationFollowFoursState,
            id: "Walking2",
            speed: () => StatsManager.Speed.Value * speedFollowFoursState
        );

        // Same spawn-point target rule as EscapeStayState with a 4× speed factor; it plays the
        // "Walking2" animation under id "Walking4", so the phase-1 prepare guard's Id check does
        // not pass while this state is current.
        EscapeFoursState = new FollowStateAI(
            context: this,
            stepAudioDataShot: new Models.FmodAudioData(path: "Actors/Enemies/Walking",
                transform: transform),
            audioStep: () => audioStepEscapeFoursState,
            acceleration: () => accelerationEscapeFoursState,
            id: "Walking4",
            target: () => spawnPoints[Random.Range(0, spawnPoints.Length)],
            speed: () => StatsManager.Speed.Value * speedOffsetEscapeFoursState,
            animatorId: "Walking2"
        );

        // Stop distance 1.5 by default; the direction it records is what AttackFoursState pushes
        // along.
        PrepareFoursState = new PrepareStateAI(
            context: this,
            audioData: new Models.FmodAudioData(path: "Actors/Enemies/Werewolf/Prepare",
                transform: transform),
            stopDistance: () => stopDistancePrepareFoursState,
            duration: durationPrepareFoursState,
            id: "Prepare2"
        );

        // Plays the "Prepare2" animation but feeds CounterAttackFoursState; it is one of the two
        // random outcomes after DamageFoursState.
        AfterDamageFoursState = new PrepareStateAI(
            context: this,
            audioData: new Models.FmodAudioData(path: "Actors/Enemies/Werewolf/Prepare",
                transform: transform),
            stopDistance: () => stopDistanceAfterDamageFoursState,
            duration: durationAfterDamageFoursState,
            id: "Prepare4",
            animatorId: "Prepare2"
        );

        // The attack point offset here is the literal 8, not a serialized field.
        AttackFoursState = new AttackStateAI(
            context: this,
            commonAudioData: null,
            voiceAudioData: new Models.FmodAudioData(path: "Actors/Enemies/Werewolf/Attack",
                transform: transform),
            direction: () => PrepareFoursState.LastDirection,
            force: forceAttackFoursState,
            duration: durationAttackFoursState,
            id: "Attack2",
            forceMode: ForceMode2D.Impulse,
            attackPointOffset: 8
        );

        // Pushes along AfterDamageFoursState's direction and plays the "Attack2" animation under
        // its own id.
        CounterAttackFoursState = new AttackStateAI(
         context: this,
         commonAudioData: null,
         voiceAudioData: new Models.FmodAudioData(path: "Actors/Enemies/Werewolf/Attack",
                transform: transform),
         direction: () => AfterDamageFoursState.LastDirection,
         force: forceCounterAttackFoursState,
         duration: durationCounterAttackFoursState,
         id: "Attack4", animatorId: "Attack2",
         attackPointOffset: attackPointOffsetCounterAttackFoursState,
         forceMode: ForceMode2D.Impulse
        );

        // Becomes RetreatStateDefault in phase 1 and is one random option after attacks and
        // damage.
        JumpBackFoursState = new JumpBackStateAI(
            context: this,
            force: forceJumpBackFoursState,
            duration: durationJumpBackFoursState,
            id: "Retreat2",
            forceReduce: forceReduceJumpBackFoursState
        );

        // Replaces DamageStayState as DamageStateDefault when phase becomes 1.
        DamageFoursState = new DamageState(
            context: this,
            hitAudioData: new Models.FmodAudioData(path: "Actors/Enemies/Hitting",
                transform: transform),
            voiceAudioData: new Models.FmodAudioData(path: "Actors/Enemies/Werewolf/Damage",
                transform: transform),
            duration: durationDamageFoursState,
            id: "Damage2"
        );

        DeathFoursState = new DeathStateAI(
            context: this,
            audioData: new Models.FmodAudioData(path: "Actors/Enemies/Werewolf/Death",
                transform: transform),
            id: "Death2"
        );

        // First-phase defaults; the phase switch later replaces all of them except
        // ComingStateDefault.
        StateDefault = FollowStayState;
        DamageStateDefault = DamageStayState;
        RetreatStateDefault = RetreatStayState;
        IdleStateDefault = IdleStayState;
        ComingStateDefault = ComingStayState;

        // Сбрасываем счетчик побегов
        StateMachine.currentState.Where(state => state == EscapeStayState || state == EscapeFoursState)
            .Subscribe(_ => escapeCounter = 0).AddTo(disposable);

        // После каждой атаки и после получения урона на первой фазе пробуем убежать
        StateMachine.currentState.Where(state => escapeCounter < maxEscapeCounter && (state == AttackStayState
            || state == AttackJumpStayState || state == DamageStayState))
            .Subscribe(_ => escapeCounter++).AddTo(disposable);

        // Оборотень издал вой - наложил баф
        StateMachine.currentState.Where(state => state == CryState)
            .Subscribe(_ =>
            {
                // Buffs each enemy found in range; the reset then makes a further cry in phase 1
                // wait for three more escapes.
                AddWerewolfBufEffect();
                cryCounter = 0;
            }).AddTo(disposable);

        // После Каждого побега на второй фазе пробуем завыть
        StateMachine.currentState.Where(state => cryCounter < maxCryCounter && state == EscapeFoursState)
            .Subscribe(_ => cryCounter++).AddTo(disposable);

        // Смерть
        StatsManager.Health.ObservableValue.Skip(1).Where(health => health <= 0)
        .Delay(TimeSpan.FromMilliseconds(100)).Select(a => phase.Value == 0 ? DeathStayState : DeathFoursState)
        .Subscribe(state => StateMachine.SetState(state)).AddTo(disposable);

        // Переход на вторую фазу
        StatsManager.Health.ObservableValue.Skip(1)
            .Where(health => health <= StatsManager.Health.MaxValue.Value / 2 && health > 0)
            .Delay(TimeSpan.FromMilliseconds(300)).Where(x => !(CurrentState.Value is DeathStateAI)).Take(1)
            .Subscribe(_ =>
            {
                // Runs at most once: health must be above 0 and at or below half of MaxValue
                // (MaxValue 100 means 50 or less). Skip(1) drops the first emitted value, and 300
                // ms later the value is dropped if a death state is current; Take(1) sits after
                // that filter, so a dropped value does not use up the switch. The death
                // subscription waits only 100 ms and reads phase when it fires to choose
                // DeathStayState or DeathFoursState.
                phase.Value = 1;
                // The defaults are swapped before SetState, so anything reading them from here on
                // gets the phase-1 states.
                DamageStateDefault = DamageFoursState;
                StateDefault = FollowFoursState;
                RetreatStateDefault = JumpBackFoursState;
                IdleStateDefault = IdleFoursState;
                // IdleFoursState is entered directly, and its phase-1 guard leads straight on to
                // FollowFoursState.
                StateMachine.SetState(IdleFoursState);
            }).AddTo(disposable);

        //Первая фаза
        AddTransition(ComingStayState, IdleStayState, () => !ComingStayState.IsPerforming && phase.Value == 0);
        // Following starts only once a target is set.
        AddTransition(IdleStayState, FollowStayState, () => Target.Value != null && phase.Value == 0);
        // Both prepare guards need the agent on the nav mesh, a path and the current Id "Walking";
        // the remaining distance decides which prepare state follows.
        AddTransition(FollowStayState, PrepareStayState, () => Agent.isOnNavMesh && FollowStayState.HasPath
        && Agent.remainingDistance <= PrepareStayState.CurrentStopDistance && StateMachine
          .currentState.Value.Id == "Walking" && phase.Value == 0);
        AddTransition(FollowStayState, PrepareJumpStayState, () => Agent.isOnNavMesh && FollowStayState.HasPath
          && Agent.remainingDistance <= PrepareJumpStayState.CurrentStopDistance && Agent.remainingDistance > 2
          && StateMachine.currentState.Value.Id == "Walking" && phase.Value == 0);
        // Each prepare state leads only to its own attack, which reads that prepare state's
        // LastDirection.
        AddTransition(PrepareStayState, AttackStayState, () => !PrepareStayState.IsPerforming && phase.Value == 0);
        AddTransition(PrepareJumpStayState, AttackJumpStayState, () => !PrepareJumpStayState.IsPerforming && phase.Value == 0);
        // Registered before the plain AttackStayState to GetUpState transition; both guards hold
        // once escapeCounter is at 2, while below 2 only the plain one can pass.
        AddRandomTransition(AttackStayState, new State[] { GetUpState, EscapeStayState },
            () => !AttackStayState.IsPerforming && escapeCounter >= maxEscapeCounter && phase.Value == 0);
        AddTransition(AttackStayState, GetUpState, () => !AttackStayState.IsPerforming && phase.Value == 0);
        // The jump attack always ends in a retreat rather than in GetUpState.
        AddTransition(AttackJumpStayState, RetreatStayState, () => !AttackJumpStayState.IsPerforming && phase.Value == 0);
        // Reaching the spawn point in phase 0 leads either to IdleFoursState or back to following;
        // escapeCounter was already reset on entry.
        AddRandomTransition(EscapeStayState, new State[] { IdleFoursState, FollowStayState },
            () => EscapeStayState.IsTargetReached && phase.Value == 0);
        // No IsPerforming check here; GetUpState ends 0.2 s after its StartTime.
        AddRandomTransition(GetUpState, new State[] { FollowStayState, RetreatStayState },
              () => Time.time > GetUpState.StartTime + 0.2f && phase.Value == 0);
        // Same pattern as after AttackStayState: with escapeCounter at 2 the retreat may end in an
        // escape, otherwise the next transition returns to following.
        AddRandomTransition(RetreatStayState, new State[] { FollowStayState, EscapeStayState },
              () => !RetreatStayState.IsPerforming && escapeCounter >= maxEscapeCounter && phase.Value == 0);
        AddTransition(RetreatStayState, FollowStayState,
              () => !RetreatStayState.IsPerforming && phase.Value == 0);

        //Вторая фаза
        AddRandomTransition(IdleFoursState, new State[] { CryState, FollowStayState },
            () => Time.time > IdleFoursState.StartTime + 1 && phase.Value == 0);
        // In phase 0 CryState is reached from IdleFoursState, which after 1 s picks it or
        // FollowStayState; a finished cry then goes to GetUpState.
        AddTransition(CryState, GetUpState, () => !CryState.IsPerforming && phase.Value == 0);
        // This guard has no phase check, so a finished DamageStayState returns to FollowStayState
        // in either phase.
        AddRandomTransition(DamageStayState, new State[] { FollowStayState }, () => !DamageStayState.IsPerforming);
        AddRandomTransition(PhaseState, new State[] { FollowFoursState, EscapeFoursState },
            () => !PhaseState.IsPerforming && phase.Value == 1);
        // With cryCounter at 3, reaching the spawn point may lead to CryState; below 3 only the
        // plain transition to FollowFoursState can pass.
        AddRandomTransition(EscapeFoursState, new State[] { FollowFoursState, CryState },
            () => EscapeFoursState.IsTargetReached && cryCounter >= maxCryCounter && phase.Value == 1);
        AddTransition(EscapeFoursState, FollowFoursState, () => EscapeFoursState.IsTargetReached && phase.Value == 1);
        AddTransition(CryState, FollowFoursState, () => !CryState.IsPerforming && phase.Value == 1);
        // In phase 1 IdleFoursState has no wait.
        AddTransition(IdleFoursState, FollowFoursState, () => phase.Value == 1);
        // The only phase-1 prepare route: on the nav mesh with a path, remaining distance within
        // PrepareFoursState's stop distance, and current Id "Walking2".
        AddTransition(FollowFoursState, PrepareFoursState, () => Agent.isOnNavMesh && FollowFoursState.HasPath
        && Agent.remainingDistance <= PrepareFoursState.CurrentStopDistance && StateMachine
          .currentState.Value.Id == "Walking2" && phase.Value == 1);
        AddTransition(PrepareFoursState, AttackFoursState, () => !PrepareFoursState.IsPerforming && phase.Value == 1);
        // After an attack the werewolf either escapes, which counts toward cryCounter, or jumps
        // back.
        AddRandomTransition(AttackFoursState, new State[] { EscapeFoursState, JumpBackFoursState },
            () => !AttackFoursState.IsPerforming && phase.Value == 1);
        AddRandomTransition(JumpBackFoursState, new State[] { FollowFoursState, EscapeFoursState },
            () => !JumpBackFoursState.IsPerforming && phase.Value == 1);
        // After damage it either counterattacks through AfterDamageFoursState or jumps back.
        AddRandomTransition(DamageFoursState, new State[] { AfterDamageFoursState, JumpBackFoursState },
            () => !DamageFoursState.IsPerforming && phase.Value == 1);
        AddTransition(AfterDamageFoursState, CounterAttackFoursState,
            () => !AfterDamageFoursState.IsPerforming && phase.Value == 1);
        AddRandomTransition(CounterAttackFoursState, new State[] { EscapeFoursState, JumpBackFoursState },
            () => !CounterAttackFoursState.IsPerforming && phase.Value == 1);
    }

    /// <summary>
    /// Called from the CryState subscription; each collider found on the Enemy or GhostEnemy layers
    /// needs an EnemyStateBehaviour component, since its GetComponent result is used directly.
    /// </summary>
    private void AddWerewolfBufEffect()
    {
        // Collects colliders within radius 3 around the werewolf's position on the two layers and
        // maps each one to its EnemyStateBehaviour.
        var enemiesInCircle = Physics2D.OverlapCircleAll(transform.position, 3, LayerMask.GetMask(new string[] { "Enemy", "GhostEnemy" }))
            .Select(collider => collider.GetComponent<EnemyStateBehaviour>()).ToList();

        // One effect per collider found, so an enemy with several colliders in the circle gets
        // several effects; the werewolf itself is included if its own collider is on those layers.
        foreach (var enemy in enemiesInCircle)
        {
            // A new WerewolfEffect is built for each entry, named after the effect type's full
            // name and carrying lifeTimeBuf plus the three buff values; this werewolf and
            // ResourcesManager are passed along too.
            var buf = new Effects.Concrete.WerewolfEffect(
            new Effects.Concrete.WerewolfEffect.Data(typeof(Effects.Concrete.WerewolfEffect).ToString(),
            1, lifeTimeBuf, 1, 1), speedBuf, damageBuf, defenceBuf, this, ResourcesManager);

            enemy.AddEffect(buf);
        }
    }
}
