/*
 * Builds an enemy's AI states and the transitions between them. The melee cycle runs Follow,
 * Prepare, Attack, Prepare2, Attack2 and Retreat, then returns to Follow. When the target is
 * inside a distance band, Follow can instead lead to PrepareThrow, Throw and Retreat, and entering
 * Throw fires a fan of knives from the injected pool. After Damage, a random pick leads either to
 * AfterDamage and then Idle, or to Dash and then Follow. Health at or below zero sets Death after
 * a short delay.
 */
using Models;
using System;
using UniRx;
using UnityEngine;
using Zenject;
using Random = UnityEngine.Random;

public sealed class PechenegRogue : EnemyStateBehaviour
{
    [SerializeField]
    private float audioStepIdleState;
    [Inject]
    private PechenegRogueKnife.Pool knifePool;
    public IdleStateAI IdleState { get; private set; }
    public FollowStateAI FollowState { get; private set; }
    public PrepareStateAI PrepareState { get; private set; }
    public AttackStateAI AttackState { get; private set; }
    public RetreatStateAI RetreatState { get; private set; }
    public DamageState DamageState { get; private set; }
    /// <summary>
    /// This is a second retreat instance with its own step, speed divisor and duration, and it is
    /// used only after damage.
    /// </summary>
    public RetreatStateAI AfterDamageState { get; private set; }
    public DeathStateAI DeathState { get; private set; }
    public DashStateAI DashState { get; private set; }
    public AdditionalStateAI PrepareThrowState { get; private set; }
    public AdditionalStateAI ThrowState { get; private set; }
    public PrepareStateAI PrepareState2 { get; private set; }
    public AttackStateAI AttackState2 { get; private set; }
    /// <summary>
    /// x is the lower and y the upper distance for starting a throw, and both bounds are exclusive.
    /// </summary>
    [SerializeField] private Unity.Mathematics.float2 distanceForPrepareThrowMinMax = new Unity.Mathematics.float2(2, 3);
    [SerializeField]
    private float throwPrepareDuration = 1f;
    [SerializeField]
    private float throwDuration = 1f;
    /// <summary>
    /// throwAngle is the total fan width in degrees and throwCount the number of knives. The step
    /// is throwAngle / (throwCount - 1) in integer math, so a throwCount of 1 divides by zero. A
    /// throwAngle below throwCount - 1 gives a step of 0, and then the loop never advances.
    /// </summary>
    [SerializeField]
    private int throwAngle = 30;
    [SerializeField]
    private int throwCount = 3;

    /// <summary>
    /// Most states read tunables through lambdas, so they see inspector changes made at runtime;
    /// floats passed directly are copied when ConfigureStates runs.
    /// </summary>
    [SerializeField]
    private float audioStepFollowState = 0.5f;
    [SerializeField]
    private float accelerationFollowState = 8f;
    [SerializeField]
    private float durationPrepareState = 0.3f;
    [SerializeField]
    private float durationPrepareState2 = 0.1f;
    [SerializeField]
    private float forceAttackState = 10f;
    [SerializeField]
    private float durationAttackState = 0.32f;
    [SerializeField]
    private float durationAttackState2 = 0.32f;
    [SerializeField]
    private float audioStepRetreatState = 0.5f;
    [SerializeField]
    private float durationRetreatState = 1f;
    /// <summary>
    /// Retreat speed is the current Speed stat divided by this value, so a speed of 4 with an
    /// offset of 2 retreats at 2.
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
    private float durationDashState = 0.25f;

    public override string GetVoiceSoundPath()
    {
        return SoundPath.PechenegRogue.PechenegRogueDamage;
    }

    public override void ConfigureStates()
    {
        IdleState = new IdleStateAI(this, null, () => audioStepIdleState, LocalizationKeys.Idle, null, null, true);
        FollowState = new FollowStateAI(
            this,
            new FmodAudioData(SoundPath.Enemies.Walking, transform),
            () => audioStepFollowState,
            () => accelerationFollowState,
            LocalizationKeys.Walking);
        // A fresh value in [1, 1.3] is drawn each time the state evaluates this lambda.
        PrepareState = new PrepareStateAI(
            this,
            new FmodAudioData(SoundPath.PechenegRogue.PechenegRoguePrepare, transform),
            () => Random.Range(1f, 1.3f),
            durationPrepareState,
            LocalizationKeys.Prepare);
        // The direction comes from PrepareState.LastDirection and is read whenever the state calls
        // the lambda.
        AttackState = new AttackStateAI(
            this,
            commonAudioData: null,
            voiceAudioData: new FmodAudioData(SoundPath.PechenegRogue.PechenegRogueAttack, transform),
            () => PrepareState.LastDirection,
            forceAttackState,
            durationAttackState,
            LocalizationKeys.Attack);
        RetreatState = new RetreatStateAI(
            this,
            new FmodAudioData(SoundPath.Enemies.Walking, transform),
            () => audioStepRetreatState,
            () => StatsManager.Speed.Value / speedOffsetRetreatState,
            () => durationRetreatState,
            LocalizationKeys.Retreat, true);
        DamageState = new DamageState(
            this,
            new FmodAudioData("Actors/Enemies/Hitting", transform),
            new FmodAudioData(SoundPath.PechenegRogue.PechenegRogueDamage, transform),
            durationDamageState, "Damage");
        AfterDamageState = new RetreatStateAI(
            this,
            new FmodAudioData(SoundPath.Enemies.Walking, transform),
            () => audioStepAfterDamageState,
            () => StatsManager.Speed.Value / speedOffsetAfterDamageState,
            () => durationAfterDamageState,
            LocalizationKeys.Retreat2, true, LocalizationKeys.Retreat);
        DeathState = new DeathStateAI(this, new FmodAudioData(SoundPath.PechenegRogue.PechenegRogueDeath, transform), LocalizationKeys.Death);
        // Own position minus target position, normalized, gives a unit vector pointing away from
        // the target; with no target it is zero.
        DashState = new DashStateAI(
            this,
            new FmodAudioData(SoundPath.PechenegRogue.PechenegRogueDash, transform),
            () => Target.Value != null ? (Vector2)(transform.position - Target.Value.position).normalized : Vector2.zero,
            minDistanceDashState,
            forceDashState, durationDashState, LocalizationKeys.Dash
            );
        PrepareThrowState = new AdditionalStateAI(this, new FmodAudioData(SoundPath.PechenegRogue.PechenegRoguePrepareThrow, transform), throwPrepareDuration, LocalizationKeys.Additional);
        ThrowState = new AdditionalStateAI(this, null, throwDuration, LocalizationKeys.Additional2);
        PrepareState2 = new PrepareStateAI(
            this,
            new FmodAudioData(SoundPath.PechenegRogue.PechenegRoguePrepare, transform),
            () => Random.Range(1f, 1.3f),
            durationPrepareState2,
            LocalizationKeys.Additional3);
        // Uses the first attack's force with its own duration, and takes its direction from
        // PrepareState2.
        AttackState2 = new AttackStateAI(
            this,
            commonAudioData: null,
            voiceAudioData: new FmodAudioData(SoundPath.PechenegRogue.PechenegRogueAttack2, transform),
            () => PrepareState2.LastDirection,
            forceAttackState,
            durationAttackState2,
            LocalizationKeys.Additional4);

        //////////////// TRANSITIONS ////////////////

        Func<bool> isNotIdlingStay() => () => (Target.Value != null);
        // False while the agent is off the NavMesh; otherwise true once Follow has a path and the
        // remaining distance is within PrepareState's current stop distance.
        Func<bool> IsPreparing() => () => Agent.isOnNavMesh ? FollowState.HasPath && Agent.remainingDistance <= PrepareState.CurrentStopDistance : false;
        // True only while a target exists and its distance lies strictly between the band's x and
        // y, which is 2 to 3 units by default.
        Func<bool> IsPreparingThrow() => () => Target.Value != null && 
        Vector3.Distance(transform.position, Target.Value.transform.position) < distanceForPrepareThrowMinMax.y && 
        Vector3.Distance(transform.position, Target.Value.transform.position) > distanceForPrepareThrowMinMax.x;
        Func<bool> IsThrow() => () => !PrepareThrowState.IsPerforming;

        Func<bool> IsNotThrow() => () => !ThrowState.IsPerforming;
        Func<bool> IsNotDashing() => () => !DashState.IsPerforming;
        Func<bool> IsAttacking() => () => !PrepareState.IsPerforming;
        Func<bool> IsAttacking2() => () => !PrepareState2.IsPerforming;
        Func<bool> IsNotAttacking() => () => !AttackState.IsPerforming;
        Func<bool> IsNotAttacking2() => () => !AttackState2.IsPerforming;
        Func<bool> IsNotRetreating() => () => !RetreatState.IsPerforming;
        Func<bool> IsNotAfterDamaging() => () => !AfterDamageState.IsPerforming;
        Func<bool> IsNotDamaging() => () => !DamageState.IsPerforming;

        StateDefault = FollowState;
        DamageStateDefault = DamageState;
        RetreatStateDefault = RetreatState;
        IdleStateDefault = IdleState;

        // Skip(1) drops the first emitted value, so only later changes count. Every later value at
        // or below zero sets DeathState again after 100 ms.
        StatsManager.Health.ObservableValue
                    .Skip(1)
                    .Where(health => health <= 0)
                    .Delay(System.TimeSpan.FromMilliseconds(100))
                    .Subscribe(_ =>
                    {
                        StateMachine.SetState(DeathState);
                    }).AddTo(disposable);
      
        CurrentState.Where(x => x != null && x == ThrowState && Target.Value != null).Subscribe(currentState =>
        {
            // With throwAngle 30 and throwCount 3 the step is 15. Facing 0 degrees, the loop
            // visits -15, 0 and 15 and spawns three knives.
            int halfAngle = throwAngle / (throwCount - 1);
            Vector3 directionToShoot = (Target.Value.transform.position - transform.position).normalized;
            // Atan2 gives the facing angle in degrees, measured from +x toward +y.
            float currentAngle = Mathf.Atan2(directionToShoot.y, directionToShoot.x) * Mathf.Rad2Deg;

            float startAngle = currentAngle - throwAngle / 2;
            float endAngle = currentAngle + throwAngle / 2;

            for (float angle = startAngle; angle <= endAngle; angle += halfAngle)
            {
                // Adding 90 degrees and taking (sin, -cos) yields (cos a, sin a), the unit vector
                // at angle a; at a = 0 that is (1, 0).
                float angleInRad = (angle + 90f) * Mathf.Deg2Rad;
                Vector3 direction = new Vector3(Mathf.Sin(angleInRad), -Mathf.Cos(angleInRad));
                knifePool.Spawn(transform.position, direction, gameObject);
            }
        }).AddTo(disposable);

        AddTransition(IdleState, FollowState, isNotIdlingStay());
        AddTransition(DashState, FollowState, IsNotDashing());
        AddTransition(FollowState, PrepareState, IsPreparing());
        // Follow has two exits, with melee registered before throw; when both conditions hold, the
        // state machine's ordering decides which one is taken.
        AddTransition(FollowState, PrepareThrowState, IsPreparingThrow());
        AddTransition(PrepareThrowState, ThrowState, IsThrow());
        AddTransition(ThrowState, RetreatState, IsNotThrow());
        AddTransition(PrepareState, AttackState, IsAttacking());
        AddTransition(AttackState, PrepareState2, IsNotAttacking());
        AddTransition(PrepareState2, AttackState2, IsAttacking2());
        AddTransition(AttackState2, RetreatState, IsNotAttacking2());
        AddTransition(RetreatState, FollowState, IsNotRetreating());

        // When damage ends, the next state is picked at random between AfterDamage and Dash.
        AddRandomTransition(DamageState, new State[] { AfterDamageState, DashState }, IsNotDamaging());

        // AfterDamage leads to Idle, which moves on to Follow as soon as a target is set.
        AddTransition(AfterDamageState, IdleState, IsNotAfterDamaging());
    }
}
