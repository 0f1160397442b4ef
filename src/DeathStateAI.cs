/*
 * Plays an enemy's death. OnEnter disables the collider and the NavMeshAgent so the body stops
 * colliding and pathing, then starts the death animation and sound. Tick keeps copying the
 * rendered sprite while the death clip is current. Once another clip takes over, it disables the
 * animator and pins the last captured sprite, freezing the final death frame.
 */
using FMODUnity;
using Managers;
using Models;
using UnityEngine;
using UnityEngine.AI;
using VikingCrew.Tovarisch.Extensions;


public class DeathStateAI : State
{
    private readonly Animator animator;

    private readonly Collider2D collider;

    private readonly NavMeshAgent agent;

    private readonly SpriteRenderer renderer;

    private readonly AudioManagerFmod audioManager;

    private readonly FmodAudioData audioData;

    private readonly string animatorId;

    private Color tempColor;

    private float startTime;

    private Sprite deathSprite;

    public override string Id { get; }

    public DeathStateAI(EnemyStateBehaviour context,
        FmodAudioData audioData,
        string id = "Death",
        string animatorId = null) : base(id, context)
    {
        this.audioData = audioData;
        this.animatorId = animatorId ?? id;
        Id = id;
        animator = context.Animator;
        collider = context.Collider;
        agent = context.Agent;
        audioManager = context.AudioManagerFmod;
        renderer = context.SpriteRenderer;
    }


    public override void Tick()
    {
        AnimatorClipInfo[] clipInfo = animator.GetCurrentAnimatorClipInfo(0);

        // The clip name is compared with animatorId, so the death clip must carry the same name as
        // the animator state.
        if (clipInfo is {Length: > 0} && clipInfo[0].clip.name == animatorId)
        {
            deathSprite = renderer.sprite;
        }
        else
        {
            // Nothing is frozen until at least one frame of the death clip has been seen.
            if (deathSprite != null)
            {
                animator.enabled = false;
                renderer.sprite = deathSprite;
            }
        }
    }

    public override void OnEnter()
    {
        collider.enabled = false;
        agent.enabled = false;
        
        animator.Play(Animator.StringToHash(animatorId));
        audioManager.Play(audioData);
    }
}
