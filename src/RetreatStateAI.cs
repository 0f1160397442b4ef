/*
 * Moves an enemy away from its target for a time chosen on entry, by writing the NavMeshAgent
 * velocity directly. OnEnter samples duration and speed, picks a random offset, plays the
 * animation and starts a looping sound. FixedTick sets the velocity opposite the target, bent by
 * the offset. Tick orients the body and plays a step sound at most once per audioStep() seconds.
 * IsPerforming ends currentDuration seconds after entry, and OnExit stops and releases the loop.
 */
using System;
using FMOD.Studio;
using FMODUnity;
using Managers;
using Models;
using UnityEngine;
using UnityEngine.AI;
using VikingCrew.Tovarisch.Extensions;
using Random = UnityEngine.Random;

/// <summary>
///     Состояние "Отступление"
/// </summary>
public class RetreatStateAI : State
{
    private const float throttleAudioTime = 0.2f;

    private readonly EnemyStateBehaviour enemyContext;

    private readonly Rigidbody2D rb;

    private readonly Animator animator;

    private readonly NavMeshAgent agent;

    private readonly AudioManagerFmod audioManager;

    private readonly FmodAudioData audioData;

    private readonly FmodAudioData audioDataLoop;

    private readonly Func<float> audioStep;

    private readonly Func<float> speed;

    private readonly Func<float> duration;

    private readonly string animatorId;

    private readonly bool isFaceToTarget;

    public override string Id { get; }

    private float currentDuration;

    private float currentSpeed;

    private float startTime;

    private Vector2 randomOffset;

    private float audioLastTime;

    private EventInstance audioLoop;

    public override bool IsPerforming => Time.time <= startTime + currentDuration;

    private Transform target => enemyContext.Target.Value;

    public RetreatStateAI(EnemyStateBehaviour context,
        FmodAudioData audioData,
        Func<float> audioStep,
        Func<float> speed,
        Func<float> duration,
        string id,
        bool isFaceToTarget = true,
        string animatorId = null,
        FmodAudioData audioDataLoop = null) : base(id, context)
    {
        enemyContext = context;
        this.audioStep = audioStep;
        this.audioData = audioData;
        this.audioDataLoop = audioDataLoop;
        this.speed = speed;
        this.duration = duration;
        this.isFaceToTarget = isFaceToTarget;
        this.animatorId = animatorId ?? id;
        Id = id;
        rb = context.Rigidbody;
        animator = context.Animator;
        agent = context.Agent;
        audioManager = context.AudioManagerFmod;
    }

    public override void Tick()
    {
        Transform currentTransform = animator.transform;
        Transform currentTarget = target;

        if (currentTarget != null)
        {
            // With isFaceToTarget true the body faces the target while backing off; with it false
            // the offset is reversed, so the body faces the way it is moving.
            currentTransform.localScale = isFaceToTarget
                ? new Vector3((currentTarget.position - currentTransform.position).x.ToNearestOne(), 1f, 1f)
                : new Vector3((currentTransform.position - currentTarget.position).x.ToNearestOne(), 1f, 1f);
        }

        // The step sound runs even without a target.
        if (Time.time >= audioLastTime + audioStep())
        {
            audioManager.Play(audioData);
            audioLastTime = Time.time;
        }
    }

    public override void FixedTick()
    {
        Transform currentTarget = target;
        if (currentTarget == null)
        {
            return;
        }
        
        Vector3 animationPosition = animator.transform.position;
        
        Vector2 direction = (currentTarget.position - animationPosition).ToVector2();
        
        // Normalizing sets the velocity's length to currentSpeed. Example: a target offset of
        // (4,0) with random offset (0.2,-0.1) gives (-3.8,-0.1), scaled to length currentSpeed.
        agent.velocity = (Vector3)(-direction + randomOffset).normalized * currentSpeed;
    }

    public override void OnEnter()
    {
        startTime = Time.time;
        // Each axis lies in -0.3..0.3, and the offset stays fixed for this retreat.
        randomOffset = new Vector2(Random.Range(-0.3f, 0.3f), Random.Range(-0.3f, 0.3f));
        // Duration and speed are sampled once per entry, so callback changes take effect on the
        // next retreat.
        currentDuration = duration();
        currentSpeed = speed();

        animator.Play(Animator.StringToHash(animatorId));

        audioLoop = audioManager.Play(audioDataLoop);
    }

    public override void OnExit()
    {
        audioLoop.stop(STOP_MODE.ALLOWFADEOUT);
        audioLoop.release();
    }
}
