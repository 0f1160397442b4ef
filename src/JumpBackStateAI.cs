/*
 * Pushes an enemy away from its target for a fixed time, with a force that can shrink on each
 * physics step. OnEnter resets the force to its start value and picks a small random offset.
 * FixedTick applies force opposite the target direction, bent by that offset, while Tick keeps the
 * body facing the target. IsPerforming lasts duration seconds from entry.
 */
using System;
using FMOD.Studio;
using FMODUnity;
using Managers;
using Models;
using UnityEngine;
using VikingCrew.Tovarisch.Extensions;
using Random = UnityEngine.Random;

public class JumpBackStateAI : State
{
    private EnemyStateBehaviour enemyContext;

    private readonly Animator animator;

    private readonly Rigidbody2D rb;

    private readonly float force;
    
    private readonly float forceReduce;

    private readonly float duration;

    private readonly string animatorId;

    private float startTime;

    private float tempForce;

    private Vector2 randomOffset;

    public override string Id { get; }

    public override bool IsPerforming => Time.time <= startTime + duration;

    private Transform target => enemyContext.Target.Value;

    public JumpBackStateAI(
        EnemyStateBehaviour context,
        float force,
        float duration,
        string id,
        string animatorId = null,
        float forceReduce = 0) : base(id, context)
    {
        enemyContext = context;
        this.force = force;
        this.duration = duration;
        this.animatorId = animatorId ?? id;
        this.forceReduce = forceReduce;
        Id = id;
        animator = context.Animator;
        rb = context.Rigidbody;
    }

    public override void Tick()
    {
        if (target == null)
        {
            return;
        }

        Transform animatorTransform = animator.transform;

        animatorTransform.localScale = new Vector3(
            (target.position - animatorTransform.position).x.ToNearestOne(), 1f, 1f);
    }

    public override void FixedTick()
    {
        Transform currentTarget = target;
        if (currentTarget == null)
        {
            return;
        }

        Vector3 animationPosition = animator.transform.position;
        
        // direction is not normalized before the offset is added, so the offset bends the push
        // more when the target is close: at 10 units it barely tilts the push, at 0.5 units it can
        // turn it markedly.
        Vector2 direction = (currentTarget.position - animationPosition).ToVector2();
        
        rb.AddForce((-direction + randomOffset).normalized * tempForce);
        // Linear decay per physics step: force 10 with forceReduce 2 gives 10, 8, 6, 4 on the
        // first four steps, and the default forceReduce of 0 keeps the force constant.
        tempForce -= forceReduce;
    }

    public override void OnEnter()
    {
        startTime = Time.time;
        tempForce = force;
        // Each axis lies in -0.3..0.3, and the offset stays fixed for the whole jump.
        randomOffset =
            new Vector2(Random.Range(-0.3f, 0.3f), Random.Range(-0.3f, 0.3f));

        animator.Play(Animator.StringToHash(animatorId));
    }
}
