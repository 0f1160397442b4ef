/*
 * Puts the player into the death state: it turns off the collider so the body no longer collides,
 * plays the death clip and disables every body directional transform so the sprite stops turning.
 */
using UnityEngine;

public class DeathStatePlayer : State
{
    public override string Id { get; }

    private Animator animator;
    private Collider2D collider;
    private readonly string animatorId;
    private PlayerStateBehaviour context;
    private Color tempColor;
    private float startTime;

    public DeathStatePlayer(PlayerStateBehaviour context,
        string id,
        string animatorId = null)
        : base(id, context)
    {
        this.context = context;
        this.animator = context.Animator;
        this.collider = context.Collider;
        this.animatorId = animatorId ?? id;
        Id = id;
    }

    public override void OnEnter()
    {
        collider.enabled = false;
        animator.Play(Animator.StringToHash(animatorId));
        context.BodyDirectionalTransforms.ForEach(x => x.enabled = false);
    }
}
