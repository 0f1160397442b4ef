/*
 * Runs a timed approach step. On entry it plays its animation and sound, turns the body toward the
 * current target, and records both the unit direction to it and a fresh stop distance for other
 * code to read. It has no per-frame logic, and IsPerforming simply ends duration seconds after
 * entry.
 */
using System;
using Managers;
using Models;
using UnityEngine;
using VikingCrew.Tovarisch.Extensions;

public class ComingStateAI : State
{
    public Vector2 LastDirection;
    public float CurrentStopDistance;

    private readonly EnemyStateBehaviour enemyContext;

    private readonly Animator animator;

    private readonly AudioManagerFmod audioManager;

    private readonly FmodAudioData audioData;

    private readonly Func<float> stopDistance;

    private readonly float duration;

    private readonly string animatorId;

    private float startTime;

    public override string Id { get; }

    public override bool IsPerforming => Time.time <= startTime + duration;

    private Transform target => enemyContext.Target.Value;

    public ComingStateAI(EnemyStateBehaviour context,
        FmodAudioData audioData,
        Func<float> stopDistance,
        float duration,
        string id = "Coming",
        string animatorId = null) :
        base(id, context)
    {
        enemyContext = context;
        this.audioData = audioData;
        this.duration = duration;
        this.stopDistance = stopDistance;
        this.animatorId = animatorId ?? id;
        Id = id;
        // Sampled once at construction so the field holds a value before the first entry.
        CurrentStopDistance = stopDistance.Invoke();
        animator = context.Animator;
        audioManager = context.AudioManagerFmod;
    }

    public override void OnEnter()
    {
        startTime = Time.time;
        // Re-sampled on each entry because stopDistance is a callback whose result may change.
        CurrentStopDistance = stopDistance.Invoke();
        
        Transform currentTarget = target;
        Transform currentTransform = animator.transform;

        animator.Play(Animator.StringToHash(animatorId));
        audioManager.Play(audioData);

        // With no target, LastDirection and the scale keep their values from the previous entry.
        if (currentTarget != null)
        {
            LastDirection = (currentTarget.position - currentTransform.position).normalized;
            
            // The x scale comes from ToNearestOne of the horizontal offset to the target, with y
            // and z fixed at 1.
            currentTransform.localScale = new Vector3(
                (currentTarget.position - currentTransform.position).x.ToNearestOne(), 1f, 1f);
        }
    }
}
