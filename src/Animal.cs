/*
 * Drives a wandering, fleeing animal through a state machine of idle, walk, run, damage and death
 * states. Awake picks a first random target, and Start turns off the agent's rotation and up-axis
 * handling, builds the states and enters the walk state. Timed transitions alternate idling and
 * walking to random nearby points. A StateBehaviour staying inside the trigger makes the animal
 * run from it, and leaving the trigger clears the flee flag. Health falling to zero or below
 * switches to the death state after a short delay.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using static Actors.NPC.World.Civilian;
using AnimatorSpriteSwapSystem;
using FMODUnity;
using Models;
using Sirenix.Utilities;
using States.NPC;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using UnityEngine.AI;
using Random = UnityEngine.Random;

public class Animal : StateBehaviour
{
    [SerializeField] private Reskin reskin;
    [SerializeField] private SpriteRenderer renderer;
    [SerializeField] private NavMeshAgent agent;

    [SerializeField] private float randomIdleWaitTimeMin = 3f;
    [SerializeField] private float randomIdleWaitTimeMax = 5f;
    [SerializeField] private float audioStepMoveState = 0.5f;
    [SerializeField] private float accelerationMoveState = 8f;
    [SerializeField] private float randomMoveFarness = 2f;
    [SerializeField] private float walkSpeed = 1f;
    [SerializeField] private float runAwaySpeed = 3f;
    [SerializeField] private float runAwayDistance = 2f;
    [SerializeField] private float durationDamageState = 0.3f;
    [SerializeField] private float audioStepAfterDamageState = 0.5f;
    [SerializeField] private float durationAfterDamageState = 0.3f;
    [SerializeField] private float idleAnimationSpeedMultiplier = 1f;

    [SerializeField] private Collider2D trigger;
    private Collider2D civilianPoint;

    private SoundPack soundPack;

    private Vector3 goPosition;
    private float idleWaitTime;
    private bool isRetreating;
    private ReactiveProperty<bool> isNeedRun = new ReactiveProperty<bool>(false);
    public bool IsOffended { get; private set; }
    /// <summary>
    /// Reports false to the base class's trap check.
    /// </summary>
    public override bool IsTriggeredByTraps => false;
    public IdleStateNPC IdleState { get; private set; }
    public MoveStateNPC MoveState { get; private set; }
    public MoveStateNPC RunState { get; private set; }
    public DeathStateNPC DeathState { get; private set; }
    public DamageState DamageState { get; private set; }

    protected override void Awake()
    {
        base.Awake();

        SetRandomMovePosition();
    }

    protected override void Start()
    {
        base.Start();

        // The NavMeshAgent would otherwise rotate the transform and re-align its up axis, which
        // breaks a 2D sprite.
        if (agent != null)
        {
            agent.updateRotation = false;
            agent.updateUpAxis = false;
        }

        // States must exist before SetState; Awake has already set goPosition, so the first walk
        // has a target.
        ConfigureStates();
        StateMachine.SetState(MoveState);
    }

    public override void ConfigureStates()
    {
        IdleState = new IdleStateNPC(
            this,
            "Idle",
            idleAnimationSpeedMultiplier,
            null);

        // Walk and run share the same goPosition getter and differ only in animation name and
        // speed getter; lambdas read the fields live each time.
        MoveState = new MoveStateNPC(this,
            agent,
            new FmodAudioData("Actors/Enemies/Walking", transform),
            () => audioStepMoveState,
            () => accelerationMoveState,
            "Walking",
            () => goPosition,
            () => walkSpeed);

        RunState = new MoveStateNPC(this,
            agent,
            new FmodAudioData("Actors/Enemies/Walking", transform),
            () => audioStepMoveState,
            () => accelerationMoveState,
            "Walking2",
            () => goPosition,
            () => runAwaySpeed);

        DamageState = new DamageState(this,
            new FmodAudioData("Actors/Enemies/Hitting", transform),
            new FmodAudioData("Actors/Enemies/Bird/Damage", transform),
            durationDamageState,
            "Damage");

        DeathState = new DeathStateNPC(this,
            agent);

        StateDefault = IdleState;
        IdleStateDefault = IdleState;

        // Example: idle entered at t=10 with idleWaitTime 4 starts walking once Time.time reaches
        // 14.
        AddTransition(IdleState, MoveState, () => Time.time >= IdleState.StartedTime + idleWaitTime);
        AddTransition(MoveState, IdleState, () => MoveState.IsTargetReached);

        AddTransition(IdleState, RunState, () => isNeedRun.Value);
        AddTransition(MoveState, RunState, () => isNeedRun.Value);
        // Running stops at the flee point or as soon as no intruder remains.
        AddTransition(RunState, IdleState, () => RunState.IsTargetReached || !isNeedRun.Value);

        AddTransition(DamageState, IdleState, () => !DamageState.IsPerforming);

        // Each entry into idle while not fleeing picks a new random target and wait time.
        CurrentState.Where(x => x == IdleState && !isNeedRun.Value)
            .StartWith()
            .Subscribe(_ => SetRandomMovePosition())
            .AddTo(this);

        // Death condition; there is a delay to play the right animation
        StatsManager.Health.ObservableValue
            .Skip(1)
            .Where(health => health <= 0)
            .Delay(TimeSpan.FromMilliseconds(100))
            .Subscribe(_ => StateMachine.SetState(DeathState))
            .AddTo(this);

        // Ignored while dead. On every stay callback the flee point is recomputed from the
        // intruder's current position.
        trigger.OnTriggerStay2DAsObservable()
            .Where(_ => CurrentState.Value.GetType() != typeof(DeathStateNPC))
            .Select(x => x.gameObject.GetComponent<StateBehaviour>())
            .Where(x => x != null)
            .Subscribe(x =>
            {
                // Example: animal at (0,0), intruder at (1,0), runAwayDistance 2 gives a target of
                // (-2,0).
                goPosition = transform.position + (transform.position - x.transform.position).normalized *
                             runAwayDistance;

                StateMachine.SetState(RunState);

                isNeedRun.Value = true;
            })
            .AddTo(this);

        trigger.OnTriggerExit2DAsObservable()
            .Where(_ => CurrentState.Value.GetType() != typeof(DeathStateNPC))
            .Select(x => x.gameObject.GetComponent<StateBehaviour>())
            .Where(x => x != null)
            .Subscribe(_ => { isNeedRun.Value = false; }).AddTo(this);

        IdleStateDefault = IdleState;
        DamageStateDefault = DamageState;
    }

    private void SetRandomMovePosition()
    {
        // Example: insideUnitCircle (0.5,-0.3) times randomMoveFarness 2 gives an offset of
        // (1,-0.6) from the current position.
        goPosition = transform.position + MyVector.ResetZAxis(MyVector.ToVector3(Random.insideUnitCircle * randomMoveFarness), 0f);
        // Random.Range with floats returns a value between the inspector minimum and maximum.
        idleWaitTime = Random.Range(randomIdleWaitTimeMin, randomIdleWaitTimeMax);
    }

    /// <summary>
    /// Yields once and does nothing, so water has no effect on the animal.
    /// </summary>
    protected override IEnumerator WaterHandling()
    {
        yield return null;
    }

    public override string GetHitSoundPath()
        => null;

    public override string GetVoiceSoundPath()
    {
        return soundPack.Damage;
    }

    /// <summary>
    /// Left empty so damaging an animal does not shake the camera.
    /// </summary>
    protected override void ShakeCamera(DamageResponseData response)
    {
    }

    protected override void StatsManagerHandle()
    {
    }
}
