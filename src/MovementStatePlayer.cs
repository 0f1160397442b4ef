/*
 * Drives ordinary walking. Tick replays the walk animation and sets the animator parameters. It
 * faces the target direction when there is one and otherwise uses raw input, and it plays a
 * footstep sound whenever the interval from audioStep has passed. FixedTick pushes the rigidbody
 * with the input scaled by the speed stat and caps its speed at 6.
 */
using System;
using Managers;
using Models;
using UnityEngine;

public class MovementStatePlayer : State
{
    private const float throttleAudioTime = 0;
    private PlayerStateBehaviour playerContext;

    private readonly Animator animator;
    private readonly Rigidbody2D rb;
    private readonly AudioManagerFmod audioManager;
    private readonly FmodAudioData fmodAudioData;
    private readonly Func<float> audioStep;
    private float audioLastTime;
    private readonly string animatorId;

    public override string Id { get; }

    private Vector2 direction => playerContext.TargetManager.Direction.Value;
    private float speed => playerContext.StatsManager.Speed.Value;
    private Vector2 movement => playerContext.PlayerInputManager.Movement.Value;

    public MovementStatePlayer(PlayerStateBehaviour context, FmodAudioData fmodAudioData, Func<float> audioStep,  string id, string animatorId = null) : base(id, context)
    {
        playerContext = context;        
        animator = context.Animator;
        audioManager = context.AudioManagerFmod;
        rb = context.Rigidbody;
        this.audioStep = audioStep;
        this.fmodAudioData = fmodAudioData;
        // The animator state name falls back to the state id when no separate name is given.
        this.animatorId = animatorId ?? id;
        Id = id;
    }

    public override void Tick()
    {
        var dir = direction;
        var moveValue = movement;
        animator.Play(Animator.StringToHash(animatorId));
        if (dir != Vector2.zero)
        {
            var directionNormalized = direction;
            var dot = Vector2.Dot(directionNormalized, moveValue);
            // Set to 1 when moving toward or across the facing direction (dot >= 0) and to 0 when
            // backpedalling. For example, facing (1,0) while moving (-1,0) gives a dot of -1, so
            // the value is 0.
            animator.SetFloat("isSameDirection", Convert.ToSingle(dot >= 0));
            animator.SetFloat("hasTarget", 1);
            animator.SetFloat("moveX", directionNormalized.x);
            animator.SetFloat("moveY", directionNormalized.y);
            animator.SetFloat("directionY",
                MyNumber.ToNearestOne(directionNormalized.y));
        }
        else
        {
            // With no target, the animation follows input directly. Here dir is zero, so
            // directionY below receives ToNearestOne(0).
            animator.SetFloat("hasTarget", 0);
            animator.SetFloat("moveX", moveValue.x);
            animator.SetFloat("moveY", moveValue.y);
            animator.SetFloat("directionY", MyNumber.ToNearestOne(dir.y));
        }
       

        // audioLastTime starts at 0 and is kept across re-entries. With a step of 0.4, sounds play
        // at about 0.4-second intervals while walking, and the first one plays at once if enough
        // time has passed since the last.
        if (Time.time >= audioLastTime + audioStep())
        {
            audioManager.Play(fmodAudioData);
            audioLastTime = Time.time;
        }
    }

    public override void FixedTick()
    {
        var move = movement;
        rb.AddForce(move * speed);
        // Force builds up every physics step, and the clamp limits speed to 6 while keeping the
        // heading.
        rb.velocity = Vector3.ClampMagnitude(rb.velocity, 6);
    }

    public override void OnEnter()
    {
        animator.Play(Animator.StringToHash(animatorId));
    }
}
