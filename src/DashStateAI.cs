/*
 * Performs a one-shot dash. On entry it applies a single impulse along the direction from the
 * callback, sets the body's x scale from that direction, and starts the animation and sound.
 * IsPerforming lasts duration seconds, and no force is added after entry, so the body moves on
 * under the Rigidbody2D's own physics.
 */
using System;
using FMODUnity;
using Managers;
using Models;
using UnityEngine;
using VikingCrew.Tovarisch.Extensions;

public class DashStateAI : State
{
    public readonly float MinDistance;

    private readonly Animator animator;

    private readonly Rigidbody2D rb;

    private readonly AudioManagerFmod audioManager;

    private readonly FmodAudioData audioData;

    private readonly Func<Vector2> direction;

    private readonly float force;

    private readonly float duration;

    private readonly string animatorId;

    private float startTime;

    public override string Id { get; }
    
    public override bool IsPerforming => Time.time <= startTime + duration;

    public DashStateAI(EnemyStateBehaviour context,
        FmodAudioData audioData,
        Func<Vector2> direction,
        float minDistance,
        float force,
        float duration,
        string id,
        string animatorId = null) : base(id, context)
    {
        this.audioData = audioData;
        this.direction = direction;
        MinDistance = minDistance;
        this.force = force;
        this.duration = duration;
        this.animatorId = animatorId ?? id;
        Id = id;
        animator = context.Animator;
        rb = context.Rigidbody;
        audioManager = context.AudioManagerFmod;
    }

    public override void OnEnter()
    {
        startTime = Time.time;
        // The callback is read once, so the impulse and the facing use the same vector.
        var tempDirection = direction();
        // Normalizing makes the impulse magnitude equal to force whatever the callback's vector
        // length; a zero vector normalizes to zero and gives no push.
        rb.AddForce(tempDirection.normalized * force, ForceMode2D.Impulse);
        animator.transform.localScale = new Vector3(tempDirection.x.ToNearestOne(), 1f, 1f);
        animator.Play(Animator.StringToHash(animatorId));
        audioManager.Play(audioData);
    }
}
