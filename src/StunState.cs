/*
 * Stuns a character for a set duration. Entering stamps the time, tints the sprites grey, records
 * the animator's local position, applies a knockback impulse, plays the animation, lowers defence
 * through a modifier, and plays a random sound when any are given. Each tick jitters the animator
 * around the recorded position and, for players, feeds rounded aim values. Exiting restores the
 * default colour and position and removes the modifier, so each entry needs a matching exit.
 */
using System;
using FMODUnity;
using Managers;
using Models;
using UnityEngine;

public class StunState : State
{
    public override string Id { get; }
    public override Color StateColor => Color.grey;
    public override bool IsPerforming => Time.time <= startTime + duration();
    private const float throttleAudioTime = 0.2f;

    private readonly Animator animator;
    private readonly Rigidbody2D rb;
    private readonly SpriteRenderer[] playerSpriteRenderers;
    private readonly SpriteRenderer spriteRenderer;
    private readonly AudioManagerFmod audioManager;
    private readonly StatsManager statsManager;
    private readonly StateBehaviour context;
    private readonly PlayerStateBehaviour playerContext;
    private readonly FmodAudioData[] audioData;
    private readonly Func<float> force;
    private readonly Func<float> duration;
    private readonly Func<Vector2> direction;
    private readonly Func<float> defenceBreaking;
    private readonly string animatorId;
    
    private float startTime;
    private const float shakeIntensity = 0.05f;
    private Vector3 tempPosition;
    private ModifiableValueData defenceModifier;

    public StunState(StateBehaviour context, FmodAudioData[] audioData, Func<float> force, Func<Vector2> direction, 
        Func<float> duration, Func<float> defenceBreaking, string id, string animatorId = null) : base(id, context)
    {
        this.context = context;
        playerContext = context as PlayerStateBehaviour;
        this.audioData = audioData;
        audioManager = context.AudioManagerFmod;
        rb = context.Rigidbody;
        animator = context.Animator;
        playerSpriteRenderers = context.SpriteRenderers;
        spriteRenderer = context.SpriteRenderer;
        statsManager = context.StatsManager;
        this.force = force;
        this.direction = direction;
        this.defenceBreaking = defenceBreaking;
        this.duration = duration;
        this.animatorId = animatorId ?? id;
        // Built once here, so the defence-breaking value is read only at construction. It is
        // negated so the Sum modifier lowers defence; for example, breaking 5 adds -5.
        defenceModifier = new ModifiableValueData(GetType(), -defenceBreaking(), ModifiableValueData.ModifierType.Sum);
        Id = id;
    }

    public override void Tick()
    {
        // Offsets from the stored position by a random point within radius 0.05, never from the
        // last frame's position, so the shake cannot drift.
        animator.transform.localPosition = tempPosition + 
            MyVector.ToVector3(UnityEngine.Random.insideUnitCircle * shakeIntensity, 0f);

        if (playerContext != null)
        {
            animator.SetFloat("directionY", MyNumber.ToNearestOne(playerContext.TargetManager.Direction.Value.y));
            animator.SetFloat("directionX", MyNumber.ToNearestOne(playerContext.TargetManager.Direction.Value.x));
        }
    }

    public override void OnEnter()
    {
        startTime = Time.time;
        
        if(playerContext != null)
            playerSpriteRenderers.ForEach(x => x.color = StateColor);
        else
            spriteRenderer.color = StateColor;
        
        // Stored before the knockback so exit can put the animator back exactly.
        tempPosition = animator.transform.localPosition;
        // Knockback follows the normalised direction, so its size comes from the force delegate
        // alone.
        rb.AddForce(direction().normalized * force(), ForceMode2D.Impulse);
        animator.Play(Animator.StringToHash(animatorId));
        statsManager.Defence.AddModifier(defenceModifier, false);
        
        // A null or empty sound list is skipped.
        if(audioData != null && audioData.Length != 0)
            audioManager.PlayRandom(audioData);
    }

    public override void OnExit()
    {
        if(playerContext != null)
            playerSpriteRenderers.ForEach(x => x.color = DefaultColor);
        else
            spriteRenderer.color = DefaultColor;

        animator.transform.localPosition = tempPosition;
        statsManager.Defence.DeleteModifier(defenceModifier);
    }
}
