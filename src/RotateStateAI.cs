/*
 * Moves an enemy toward a target on the navigation mesh while animating it along an aim direction,
 * for a time given by the duration delegate. Entering captures the movement and facing targets,
 * plays the animation, and shows the attack point scaled like the animator's transform; exiting
 * hides it. Each tick feeds aim to the animator, steers the agent, flips the sprite toward the
 * facing target, updates the reached and path flags, syncs speed and acceleration from their
 * delegates, and plays a step sound at the set interval.
 */
using System;
using FMODUnity;
using Managers;
using Models;
using Projectiles.RotatedProjectile;
using UnityEngine;
using UnityEngine.AI;

public class RotateStateAI : State
{
    public override string Id { get; }
    /// <summary>
    /// The duration delegate is evaluated on every check, so a changing value moves the end time.
    /// </summary>
    public override bool IsPerforming => Time.time <= startTime + duration.Invoke();
    /// <summary>
    /// Recomputed only on ticks that get past the target and agent checks; otherwise it keeps its
    /// last value.
    /// </summary>
    public bool IsTargetReached;
    /// <summary>
    /// Set once the agent first reports a non-zero path; this state never clears it.
    /// </summary>
    public bool HasPath;

    private readonly EnemyStateBehaviour enemyContext;
    
    private float startTime;
    private Transform currentTarget;
    private Transform currentDirectionTarget;
    private NavMeshAgent agent;
    private float audioLastTime;

    private readonly Func<float> audioStep;
    private readonly Func<Transform> target;
    private readonly Func<Transform> directionTarget;
    private readonly Animator animator;
    private readonly Rigidbody2D rigidbody;
    private readonly StatsManager statsManager;
    private readonly FmodAudioData stepAudioDataShot;

    private readonly string idleAnimatorId;
    private readonly string animatorId;

    private RotatedProjectile rotatedProjectile;
    
    private readonly Func<float> speed;
    private readonly Func<float> acceleration;
    private readonly Func<float> duration;

    private readonly string movementAnimationId;
    private readonly RotatedProjectileEnemy rotatedProjectilePrefab;
    private readonly Transform attackPoint;

    private float attackInterval = 0.1f;
    private float lastAttackTIme;
    
    /// <summary>
    /// Aim is the live target's right axis, read from the context rather than from the target
    /// captured on entry.
    /// </summary>
    private Vector2 aimDirection => enemyContext.Target.Value.right;
    private ModifiableValueData speedModifier;


    public RotateStateAI(EnemyStateBehaviour context, FmodAudioData stepAudioDataShot, RotatedProjectileEnemy rotatedProjectilePrefab, 
        Func<float> duration, Func<float> acceleration, Func<float> audioStep, string id, string movementAnimationId, 
        Func<float> speed = null, string animatorId = null, string idleAnimatorId = null, Func<Transform> target = null, Func<Transform> directionTarget = null) : base(id, context)
    {
        enemyContext = context;
        animator = context.Animator;
        rigidbody = context.Rigidbody;
        statsManager = context.StatsManager;
        agent = context.Agent;
        this.stepAudioDataShot = stepAudioDataShot;
        this.rotatedProjectilePrefab = rotatedProjectilePrefab;
        // When no delegates are given, speed and target default to the context's live stats and
        // target.
        this.speed = speed ?? (() => context.StatsManager.Speed.Value);
        this.target = target ?? (() => context.Target.Value);
        this.directionTarget = directionTarget;
        this.duration = duration;
        this.audioStep = audioStep;
        this.acceleration = acceleration;
        this.movementAnimationId = movementAnimationId;
        this.idleAnimatorId = idleAnimatorId;
        this.animatorId = animatorId ?? id;
        this.attackPoint = context.AttackPoint;
        Id = id;
    }

    public override void OnEnter()
    {
        startTime = Time.time;
        currentTarget = target();
        // The facing target falls back to the movement target.
        currentDirectionTarget = directionTarget != null ? directionTarget() : currentTarget;
        Rotate();
        
        animator.Play(Animator.StringToHash(animatorId));
        
        if (attackPoint != null)
        {
            // Copies the animator's scale at entry so the attack point is mirrored the same way as
            // the sprite.
            attackPoint.transform.localScale = animator.transform.localScale;
            attackPoint.gameObject.SetActive(true);
        }
    }

    public override void OnExit()
    {
        if (attackPoint != null)
        {
            attackPoint.gameObject.SetActive(false);
        }
    }

    public override void Tick()
    {
        Vector2 aimDirection = this.aimDirection;

        // With zero aim, the animator keeps its previous aim parameters.
        if (aimDirection != Vector2.zero)
        {
            animator.SetFloat("hasTarget", 1);
            animator.SetFloat("moveX", aimDirection.x);
            animator.SetFloat("moveY", aimDirection.y);
            animator.SetFloat("directionY", MyNumber.ToNearestOne(aimDirection.y));
        }

        // Movement steps stop here with no target, an agent off the mesh, or a stopped agent.
        if (currentTarget == null) return;

        if (!agent.isOnNavMesh) return;

        if (agent.isStopped) return;
        
        agent.SetDestination(currentTarget.position);

        var transform = animator.transform;
        var position = transform.position;
        Vector3 agentDir = currentDirectionTarget.position - position;
        // When the nullable waypoint taken from the path corners is absent, GetValueOrDefault
        // makes it the zero vector.
        Vector3 moveDir = MyEnumerable.GetValueOrNull(agent.path.corners, 1).GetValueOrDefault() - position;
        var dotProductEntityWithPlayer = Vector2.Dot(agentDir, moveDir);
        // 1 when the movement heads toward the facing target's side (dot product zero or more), 0
        // otherwise; for example a facing of (1,0) and a move of (-1,0) give -1, so 0.
        animator.SetFloat("isSameDirection", Convert.ToSingle(dotProductEntityWithPlayer >= 0));

        // The x scale becomes the rounded horizontal side of the facing target, which mirrors the
        // sprite toward it.
        transform.localScale = new Vector3(MyNumber.ToNearestOne(agentDir.x), 1, 1);
        
        // Reached only after the path is computed and the remaining distance is within the
        // stopping distance.
        IsTargetReached = !agent.pathPending && agent.remainingDistance <= agent.stoppingDistance;
        if(!HasPath && agent.hasPath && Math.Abs(agent.remainingDistance) > Mathf.Epsilon)
            HasPath = true;
        
        // Writes only on change, and the delegate is evaluated again for the assignment.
        if (!agent.speed.Equals(speed()))
        {
            agent.speed = speed();
        }
        
        if (!agent.acceleration.Equals(acceleration()))
        {
            agent.acceleration = acceleration();
        }
        
        // Throttles step sounds; with a 0.4 s step and a last play at 10.0, the next plays at or
        // after 10.4.
        if (Time.time >= audioLastTime + audioStep())
        {
            enemyContext.AudioManagerFmod.Play(stepAudioDataShot);
            audioLastTime = Time.time;
        }
    }
    
    private void Rotate()
    {
    }
}
