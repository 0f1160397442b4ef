/*
 * Holds a parry for a fixed duration from entry. Each Tick points the animator at the target
 * position from the injected delegate, or along the last input direction when that target is zero.
 * It also plays the parry sound once, on the first tick the parry-release input is set. OnExit
 * clears the once-only flag so the next parry can sound again.
 */
using System;
using Managers;
using Models;
using UnityEngine;

public class ParryStatePlayer : State
{
    private PlayerStateBehaviour playerContext;
    
    private Animator animator;
    private readonly FmodAudioData fmodAudioData;
    private readonly Func<Vector2> target;
    private readonly float duration;
    private float startTime;
    private bool isSoundPlayed;
    private readonly string animatorId;

    public override string Id { get; }
    /// <summary>
    /// For example, a duration of 0.3 entered at time 5.0 performs until 5.3.
    /// </summary>
    public override bool IsPerforming => Time.time <= startTime + duration;
    private Vector2 direction => playerContext.PlayerInputManager.LastDirection.Value;
    private bool playSound => playerContext.PlayerInputManager.ParryReleased.Value;

    public ParryStatePlayer(PlayerStateBehaviour context, FmodAudioData fmodAudioData, Func<Vector2> target, 
        float duration, string id, string animatorId = null) : base(id, context)
    {
        playerContext = context;        
        animator = context.Animator;
        this.fmodAudioData = fmodAudioData;
        this.target = target;
        this.duration = duration;
        this.animatorId = animatorId ?? id;
        Id = id;
    }

    public override void Tick()
    {   
        var target = this.target();
        var dir = direction;
        if (target != Vector2.zero)
        {
            // This is the raw offset to the target, not a unit vector, so moveX and moveY scale
            // with distance.
            var directionNormalized = target - (Vector2)animator.transform.position;
            animator.SetFloat("moveX", directionNormalized.x);
            animator.SetFloat("moveY", directionNormalized.y);
            animator.SetFloat("directionY",
                MyNumber.ToNearestOne(directionNormalized.y));
        }
        else
        {
            animator.SetFloat("moveX", dir.x);
            animator.SetFloat("moveY", dir.y);
            animator.SetFloat("directionY", MyNumber.ToNearestOne(dir.y));
        }

        // hasTarget is set to 1 in both branches, including the fallback to the last input
        // direction.
        animator.SetFloat("hasTarget", Convert.ToSingle(true));
        // The flag keeps the sound to one play per parry, even while release stays true over many
        // ticks.
        if (playSound && !isSoundPlayed)
        {
            isSoundPlayed = true;
            playerContext.AudioManagerFmod.Play(fmodAudioData);
        }
    }

    public override void OnEnter()
    {
        startTime = Time.time;
        animator.Play(Animator.StringToHash(animatorId));
    }

    public override void OnExit()
    {
        isSoundPlayed = false;
    }
}
