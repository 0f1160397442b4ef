/*
 * Puts the player into a death pose without ending play. Entering plays the animation, locks a
 * player target manager and switches off body directional transforms. Exiting reverses both steps
 * and then raises OnExitState. Entry and exit must be paired, because only exit restores the lock
 * and the body rotation.
 */
using Managers.Target;
using UniRx;
using UnityEngine;

public class FakeDeathState : State
{
    public override string Id { get; }
    public Subject<Unit> OnExitState = new Subject<Unit>();
    
    private Animator animator;
    private Collider2D collider;
    private readonly string animatorId;
    private PlayerStateBehaviour context;
    private Color tempColor;
    private float startTime;

    public FakeDeathState(string id, PlayerStateBehaviour context, string animatorId = null) : base(id, context)
    {
        this.context = context;
        animator = context.Animator;
        collider = context.Collider;
        // Falls back to the state id when no animation name is given.
        this.animatorId = animatorId ?? id;
        Id = id;
    }

    public override void OnEnter()
    {
        Debug.Log(Id);
        animator.Play(Animator.StringToHash(animatorId));

        if (context.TargetManager is PlayerTargetManager targetManager)
            targetManager.IsLocked = true;

        context.BodyDirectionalTransforms.ForEach(x => x.enabled = false);
    }

    public override void OnExit()
    {
        if (context.TargetManager is PlayerTargetManager targetManager)
            targetManager.IsLocked = false;

        context.BodyDirectionalTransforms.ForEach(x => x.enabled = true);
        OnExitState.OnNext(Unit.Default);
    }
}
