/*
 * Plays a short aiming pose before preparing. OnEnter starts its animator state. Each Tick points
 * moveX, moveY and directionY at the injected target position or, when the target is zero, along
 * the injected direction, and always sets hasTarget to 1.
 */
using System;
using UnityEngine;

public class PrePrepareStatePlayer : State
{
    private Animator animator;
    private readonly Func<Vector2> direction;
    private readonly Func<Vector2> target;
    private readonly string animatorId;

    public override string Id { get; }

    public PrePrepareStatePlayer(PlayerStateBehaviour context, Func<Vector2> direction,  Func<Vector2> target, string id, string animatorId = null) : base(id, context)
    {
        animator = context.Animator;
        this.direction = direction;
        this.target = target;
        // The animator state name defaults to the state id.
        this.animatorId = animatorId ?? id;
        Id = id;
    }

    public override void Tick()
    {
        var target = this.target();
        var direction = this.direction();

        // A zero vector means no target, so a target exactly at the world origin takes the
        // direction branch.
        if (target != Vector2.zero)
        {
            // This is a raw offset from the animator's position, so its length grows with
            // distance.
            var directionNormalized = target - (Vector2)animator.transform.position;
            animator.SetFloat("moveX", directionNormalized.x);
            animator.SetFloat("moveY", directionNormalized.y);
            animator.SetFloat("directionY",
                MyNumber.ToNearestOne(directionNormalized.y));
        }
        else
        {
            animator.SetFloat("moveX", direction.x);
            animator.SetFloat("moveY", direction.y);
            animator.SetFloat("directionY", MyNumber.ToNearestOne(direction.y));
        }

        animator.SetFloat("hasTarget", Convert.ToSingle(true));
    }

    public override void OnEnter()
    {
        animator.Play(Animator.StringToHash(animatorId));
    }
}
