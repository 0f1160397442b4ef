/*
 * Moves an enemy along a NavMesh path to a target chosen on entry. OnEnter samples the target and
 * an optional facing target, resumes the agent and starts a looping sound. Each Tick re-sends the
 * destination, mirrors the body toward the facing target, and tells the animator whether the next
 * path corner lies on the facing side. It also keeps agent speed and acceleration in step with
 * their callbacks and plays throttled step sounds. The state performs until IsTargetReached, and
 * OnExit stops the agent, clears both flags and releases the loop.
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
public class FollowStateAI : State
{
    public float StartTime;

    /// <summary>
    /// Set the first time the agent reports a path with non-zero remaining distance; cleared only
    /// in OnExit.
    /// </summary>
    public bool HasPath;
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

    private Animator animator;

    private NavMeshAgent agent;

    private AudioManagerFmod audioManager;

    private EventInstance audioLoop;

    private float audioLastTime;

    private Transform currentTarget;
    
    private Transform currentDirectionTarget;

    public override string Id { get; }

    public override bool IsPerforming => !IsTargetReached;

    public FollowStateAI(EnemyStateBehaviour context,
        FmodAudioData stepAudioDataShot,
        Func<float> audioStep,
        Func<float> acceleration,
        string id = "Walking",
        Func<Transform> target = null,
        Func<float> speed = null,
        FmodAudioData audioDataLoop = null,
        Func<Transform> directionTarget = null,
        string animatorId = null) : base(id, context)
    {
        enemyContext = context;
        animator = context.Animator;
        agent = context.Agent;
        audioManager = context.AudioManagerFmod;
        this.audioStep = audioStep;
        this.stepAudioDataShot = stepAudioDataShot;
        this.audioDataLoop = audioDataLoop;
        // The defaults read the context's target and Speed stat each time they are called.
        this.target = target ?? (() => context.Target.Value);
        this.speed = speed ?? (() => context.StatsManager.Speed.Value);
        this.acceleration = acceleration;
        this.animatorId = animatorId ?? id;
        this.directionTarget = directionTarget;
        Id = id;
    }

    public override void Tick()
    {
        // With no target, the agent off the NavMesh, or the agent stopped, nothing is updated,
        // including IsTargetReached.
        if (currentTarget == null)
        {
            return;
        }
        
        if (!agent.isOnNavMesh)
        {
            return;
        }

        if (agent.isStopped)
        {
            return;
        }
        
        // Re-sent every frame so a moving target is followed.
        agent.SetDestination(currentTarget.position);

        Transform currentTransform = animator.transform;
        Vector3 agentPosition = currentTransform.position;

        Vector2 targetDirection = currentDirectionTarget.position - agentPosition;
        // Corner 1 is the next point after the agent's own position on the computed path.
        Vector2 agentDirection = agent.path.corners.GetValueOrNull(1).GetValueOrDefault() - agentPosition;

        // A non-negative dot means the next path step does not point away from the facing target;
        // the animator gets 1 or 0. Example: facing target offset (5,0) and next corner offset
        // (-2,1) give dot -10, so isSameDirection is 0.
        float dot = Vector2.Dot(targetDirection, agentDirection);
        animator.SetFloat("isSameDirection", Convert.ToSingle(dot >= 0));

        currentTransform.localScale =
            new Vector3(targetDirection.x.ToNearestOne(), 1f, 1f);

        // pathPending is checked first so that a path still being computed does not count as
        // arrival.
        IsTargetReached = !agent.pathPending && agent.remainingDistance <= agent.stoppingDistance;

        if (!HasPath && agent.hasPath && Math.Abs(agent.remainingDistance) > Mathf.Epsilon)
        {
            HasPath = true;
        }
        
        // The callbacks are polled every frame and assigned only when the value differs, so stat
        // changes apply while the enemy is moving.
        if (!agent.speed.Equals(speed()))
        {
            agent.speed = speed();
        }
        
        if (!agent.acceleration.Equals(acceleration()))
        {
            agent.acceleration = acceleration();
        }

        // Plays a step sound at most once every audioStep() seconds; audioLastTime is kept across
        // entries.
        if (Time.time >= audioLastTime + audioStep())
        {
            audioManager.Play(stepAudioDataShot);
            audioLastTime = Time.time;
        }
    }

    public override void OnEnter()
    {
        StartTime = Time.time;

        // The target is fixed for this entry; a new target is picked up only on the next OnEnter.
        currentTarget = target();
        currentDirectionTarget = directionTarget != null ? directionTarget() : currentTarget;

        animator.Play(Animator.StringToHash(animatorId));

        if (agent.isOnNavMesh)
        {
            agent.isStopped = false;
        }
        
        // The returned instance is kept so OnExit can stop and release this exact loop.
        audioLoop = audioManager.Play(audioDataLoop);
    }

    public override void OnExit()
    {
        if (agent.isOnNavMesh)
        {
            // Clearing the path and stopping the agent keeps it from walking on during the next
            // state.
            agent.ResetPath();
            agent.isStopped = true;
        }
        HasPath = false;
        IsTargetReached = false;

        audioLoop.stop(STOP_MODE.ALLOWFADEOUT);
        audioLoop.release();
    }
}
