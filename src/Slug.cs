/*
 * Configures a slug enemy that slides toward its target on the NavMesh, pauses to prepare, lunges
 * along the prepared direction, and then resumes following. ConfigureStates builds the states,
 * sets the defaults, subscribes to health to enter death and remove the object, and registers the
 * transitions. A caller can set an initial impulse through SetStartDirection, which Start applies
 * to the Rigidbody2D after base setup.
 */
using Models;
using System;
using UniRx;
using UnityEngine;

public sealed class Slug : EnemyStateBehaviour
{
    [SerializeField] private float audioStepFollowState = 0.5f;
    [SerializeField] private int accelerationFollowState = 8;
    [SerializeField] private int stopDistancePrepareState = 1;
    [SerializeField] private float durationPrepareState = 0.5f;
    [SerializeField] private float forceAttackState = 10f;
    [SerializeField] private float durationAttackState = 0.3f;
    [SerializeField] private float durationDamageState = 0.3f;
    /// <summary>
    /// Applied once in Start. It has no effect unless SetStartDirection is called before Start
    /// runs, for example right after instantiation in the same frame.
    /// </summary>
    private Vector3 startDirection;

    public ComingStateAI ComingState { get; private set; }
    public IdleStateAI IdleState { get; private set; }
    public FollowStateAI FollowState { get; private set; }
    public PrepareStateAI PrepareState { get; private set; }
    public AttackStateAI AttackState { get; private set; }
    public DamageState DamageState { get; private set; }
    public DeathStateAI DeathState { get; private set; }

    protected override void Start()
    {
        base.Start();
        // The Vector3 converts to a Vector2 here, dropping Z. Impulse mode applies the push
        // instantly, taking mass into account.
        Rigidbody.AddForce(startDirection, ForceMode2D.Impulse);
    }

    public override string GetVoiceSoundPath() => "Actors/Enemies/Slug/Damage";

    public override void ConfigureStates()
    {
        ComingState = new ComingStateAI(this,
            new FmodAudioData("Actors/Enemies/Slug/Coming", transform), () => 0, 0.5f,
            "Coming", null);
        IdleState = new IdleStateAI(this,
            new FmodAudioData("Actors/Enemies/Slug/Sliming", transform),
            () => audioStepFollowState, id: "Idle");
        FollowState = new FollowStateAI(this,
            new FmodAudioData("Actors/Enemies/Slug/Sliming", transform), () => audioStepFollowState,
            () => accelerationFollowState, "Walking");
        PrepareState = new PrepareStateAI(this,
            null,
            () => stopDistancePrepareState, durationPrepareState,
            "Prepare");
        // Lunges along the direction the prepare state last recorded, not toward the target's live
        // position, so the aim is fixed once preparation ends.
        AttackState = new AttackStateAI(this,
            null,
            new FmodAudioData("Actors/Enemies/Slug/Attack", transform),
            () => PrepareState.LastDirection, forceAttackState, durationAttackState, "Attack",
            attackPointOffset: 11f);
        DamageState = new DamageState(this,
            new FmodAudioData("Actors/Enemies/Hitting", transform),
            new FmodAudioData("Actors/Enemies/Slug/Damage", transform),
            durationDamageState);
        DeathState = new DeathStateAI(this,
            new FmodAudioData("Actors/Enemies/Slug/Death", transform));

        StateDefault = FollowState;
        DamageStateDefault = DamageState;
        // The idle default points at Follow, so falling back to idle resumes the chase.
        IdleStateDefault = FollowState;
        ComingStateDefault = ComingState;
        // Death is entered 100 ms after health reaches zero or below, and the object is destroyed
        // 2 s after that.
        StatsManager.Health.ObservableValue.Where(health => health <= 0).Delay(TimeSpan.FromMilliseconds(100))
                .Subscribe(_ =>
                {
                    StateMachine.SetState(DeathState);
                    Destroy(gameObject, 2f);
                })
                .AddTo(disposable);

        AddTransition(ComingState, IdleState, () => !ComingState.IsPerforming);
        AddTransition(IdleState, FollowState,
            () => Target.Value != null);
        // The short-circuit order reads remainingDistance only when the agent is on the NavMesh
        // and the follow state has a path.
        AddTransition(FollowState, PrepareState,
            () => Agent.isOnNavMesh &&
                  FollowState.HasPath &&
                  Agent.remainingDistance <= PrepareState.CurrentStopDistance);
        AddTransition(PrepareState, AttackState,
            () => !PrepareState.IsPerforming);
        AddTransition(AttackState, FollowState, () => !AttackState.IsPerforming);
        // After a hit the slug goes back through Idle, which moves on to Follow as soon as a
        // target exists.
        AddTransition(DamageState, IdleState, () => !DamageState.IsPerforming);
    }

    /// <summary>
    /// Only stores the value; it matters only if called before Start reads it.
    /// </summary>
    public void SetStartDirection(Vector3 direction)
    {
        startDirection = direction;
    }
}
