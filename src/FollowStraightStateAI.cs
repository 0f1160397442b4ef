/*
 * Drives an enemy straight at a target with physics forces instead of pathfinding. OnEnter samples
 * the target once, plays the animation and starts a looping sound. Every FixedTick pushes the
 * Rigidbody toward the target, mirrors the body toward it, updates IsTargetReached from
 * straight-line distance and plays throttled step sounds. The state performs until the target is
 * within stopDistance(), and OnExit clears that flag and releases the loop.
 */
using System;
using FMOD.Studio;
using FMODUnity;
using Managers;
using Models;
using UnityEngine;
using UnityEngine.AI;
using VikingCrew.Tovarisch.Extensions;
using VikingCrew.Tovarisch.Pooling;
using Object = UnityEngine.Object;

/// <summary>
///     Состояние "Следование к цели"
/// </summary>
public class FollowStraightStateAI : State
{
    public float StartTime;

    public bool IsTargetReached;

    private const float throttleAudioTime = 0.2f;

    private EnemyStateBehaviour enemyContext;

    private readonly FmodAudioData stepAudioDataShot;

    private readonly FmodAudioData audioDataLoop;

    private readonly Func<float> audioStep;

    private readonly string animatorId;

    private readonly Func<Transform> target;

    private readonly Func<Transform> directionTarget;

    private readonly Func<float> speed;

    private readonly Func<float> acceleration;
    
    private readonly Func<float> stopDistance;

    private Animator animator;

    private AudioManagerFmod audioManager;

    private EventInstance audioLoop;

    private float audioLastTime;

    private Transform currentTarget;

    public override string Id { get; }

    public override bool IsPerforming => !IsTargetReached;

    public FollowStraightStateAI(EnemyStateBehaviour context,
        FmodAudioData stepAudioDataShot,
        Func<float> audioStep,
        Func<float> acceleration,
        Func<float> stopDistance,
        string id,
        Func<Transform> target = null,
        Func<float> speed = null,
        FmodAudioData audioDataLoop = null,
        Func<Transform> directionTarget = null,
        string animatorId = null) : base(id, context)
    {
        enemyContext = context;
        animator = context.Animator;
        audioManager = context.AudioManagerFmod;
        this.audioStep = audioStep;
        this.stepAudioDataShot = stepAudioDataShot;
        this.audioDataLoop = audioDataLoop;
        this.target = target ?? (() => context.Target.Value);
        this.speed = speed ?? (() => context.StatsManager.Speed.Value);
        this.acceleration = acceleration;
        this.stopDistance = stopDistance;
        this.animatorId = animatorId ?? id;
        this.directionTarget = directionTarget;
        Id = id;
    }

    public override void FixedTick()
    {
        // Without a target no force is applied and IsTargetReached keeps its last value.
        if (currentTarget == null)
        {
            return;
        }
        
        Transform currentTransform = animator.transform;
        // Distance is measured from the context's own transform, while facing is applied to the
        // animator's transform.
        Vector3 targetDirection = currentTarget.position - enemyContext.transform.position;
        
        // Each physics step the force is the unit direction times speed() times 7, so speed 2
        // gives a push of magnitude 14 whatever the distance.
        enemyContext.Rigidbody.AddForce(targetDirection.normalized * speed() * 7f);

        currentTransform.localScale =
            new Vector3(targetDirection.x.ToNearestOne(), 1f, 1f);

        // A straight-line check with no path: a target 3 units away with stopDistance() 3.5 counts
        // as reached.
        IsTargetReached = targetDirection.magnitude <= stopDistance();

        if (Time.time >= audioLastTime + audioStep())
        {
            audioManager.Play(stepAudioDataShot);
            audioLastTime = Time.time;
        }
    }

    public override void OnEnter()
    {
        StartTime = Time.time;

        currentTarget = target();

        animator.Play(Animator.StringToHash(animatorId));

        audioLoop = audioManager.Play(audioDataLoop);
    }

    public override void OnExit()
    {
        // Reset so that a new entry does not end at once on a stale result.
        IsTargetReached = false;

        audioLoop.stop(STOP_MODE.ALLOWFADEOUT);
        audioLoop.release();
    }
}
