/*
 * Plays a timed wind-up before an attack. On entry it records the body's rest position, a fresh
 * stop distance and the direction to the target. It then orients the body and optionally the
 * animator's moveX/moveY parameters, and starts the animation with a one-shot sound and an
 * optional looping sound. Each Tick shakes the body around the rest position at a throttled rate,
 * and OnExit puts the body back and stops the loop. The duration is scaled by the enemy's
 * PrepareStateDurationModifier stat.
 */
using System;
using FMOD.Studio;
using FMODUnity;
using Managers;
using Models;
using UnityEngine;
using VikingCrew.Tovarisch.Extensions;
using Random = UnityEngine.Random;

/// <summary>
///     Состояние "Подготовка к атаке"
/// </summary>
public class PrepareStateAI : State
{
    public Vector2 LastDirection;
    public float CurrentStopDistance;

    private const float throttleAudioTime = 0f;

    private readonly EnemyStateBehaviour enemyContext;

    private readonly Animator animator;

    private readonly AudioManagerFmod audioManager;

    private readonly FmodAudioData audioData;
    
    private readonly FmodAudioData audioDataLoop;
    
    private readonly Func<float> stopDistance;

    private readonly float duration;

    private readonly string animatorId;
    
    private readonly bool needAnimatorDirection;

    private float startTime;

    private Vector3 tempPosition;
    
    /// <summary>
    /// Lets the very first Tick shake at once, without waiting for the throttle.
    /// </summary>
    private bool isFirstShake = true;

    private const float shakeIntensity = 0.032f;

    private const float maxFrameThrottleTime = 0.07f;

    private float currentFrameThrottleTime;

    private EventInstance audioLoop;
    
    public override string Id { get; }

    /// <summary>
    /// Example: duration 0.8 with modifier 1.5 keeps the state performing for 1.2 s after entry.
    /// The modifier is read on each check, so changes apply mid-state.
    /// </summary>
    public override bool IsPerforming =>
        Time.time <= startTime + (duration * enemyContext.StatsManager.PrepareStateDurationModifier.Value);

    private Transform target => enemyContext.Target.Value;


    public PrepareStateAI(EnemyStateBehaviour context,
        FmodAudioData audioData,
        Func<float> stopDistance,
        float duration,
        string id = "Prepare",
        string animatorId = null,
        bool needAnimatorDirection = false,
        FmodAudioData audioDataLoop = null) : base(id, context)
    {
        enemyContext = context;
        this.audioData = audioData;
        this.duration = duration;
        this.stopDistance = stopDistance;
        this.animatorId = animatorId ?? id;
        this.needAnimatorDirection = needAnimatorDirection;
        this.audioDataLoop = audioDataLoop;
        Id = id;
        CurrentStopDistance = stopDistance.Invoke();
        audioManager = context.AudioManagerFmod;
        animator = context.Animator;
    }

    public override void Tick()
    {
        // A new offset is picked at most every 0.07 s of accumulated frame time, giving about 14
        // moves per second instead of one per frame.
        if (currentFrameThrottleTime >= maxFrameThrottleTime || isFirstShake)
        {
            // The normalized insideUnitCircle point lies on the unit circle, so each offset is
            // exactly 0.032 from the rest position in a random direction, with a z offset of 0.
            animator.transform.localPosition =
                tempPosition + (UnityEngine.Random.insideUnitCircle.normalized * shakeIntensity).ToVector3(0f);
            currentFrameThrottleTime = 0f;
            isFirstShake = false;
        }
        else
        {
            currentFrameThrottleTime += Time.deltaTime;
        }
    }

    public override void FixedTick()
    {
    }

    public override void OnEnter()
    {
        startTime = Time.time;

        // The rest position is captured before any shake so OnExit can restore it.
        tempPosition = animator.transform.localPosition;

        CurrentStopDistance = stopDistance();

        Transform currentTarget = target;
        Transform currentTransform = animator.transform;

        // Without a target the method stops here, so no direction, animation or sound is started
        // for this entry.
        if (currentTarget == null)
        {
            return;
        }
        
        LastDirection = (currentTarget.position - currentTransform.position).normalized;

        if (needAnimatorDirection)
        {
            animator.SetFloat("moveX", LastDirection.x);
            animator.SetFloat("moveY", LastDirection.y);
        }

        currentTransform.localScale = new Vector3(
            (currentTarget.position - currentTransform.position).x.ToNearestOne(), 1f, 1f);

        animator.Play(Animator.StringToHash(animatorId));
        audioManager.Play(audioData);

        if (audioDataLoop != null)
        {
            audioLoop = audioManager.Play(audioDataLoop);
        }
    }

    public override void OnExit()
    {
        animator.transform.localPosition = tempPosition;

        audioLoop.stop(STOP_MODE.ALLOWFADEOUT);
        audioLoop.release();
    }
}
