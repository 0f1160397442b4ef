/*
 * An enemy state that plays an animation and one to three FMOD sounds for a fixed time, and can
 * turn the animator toward the target every frame. OnEnter stamps StartTime and starts the
 * animation and audio. IsPerforming stays true until duration seconds have passed. OnExit stops
 * the looping sound with a fade-out and releases it, then runs the base exit.
 */
using FMOD.Studio;
using Managers;
using Models;
using UnityEngine;

public class AdditionalStateAI : State
{
    public override string Id { get; }
    public float StartTime;

    readonly Animator animator;
    readonly AudioManagerFmod audioManager;
    readonly FmodAudioData audioData;
    readonly FmodAudioData audioData2;
    readonly FmodAudioData audioDataLoop;
    readonly float duration;
    readonly string animatorId;
    readonly bool needFaceToTarget;
    private EnemyStateBehaviour enemyContext;
    EventInstance audioLoop;

    /// <summary>
    /// Compares against the StartTime set in OnEnter: entered at 10.0 with duration 0.5, this stays
    /// true through 10.5.
    /// </summary>
    public override bool IsPerforming => Time.time <= StartTime + duration;

    public AdditionalStateAI(
        EnemyStateBehaviour context,
        FmodAudioData audioData, float duration,
        string id, FmodAudioData audioData2 = null,
        string animatorId = null, bool needFaceToTarget = false,
        FmodAudioData audioDataLoop = null)
        : base(id, context)
    {
        this.enemyContext = context;
        this.audioData = audioData;
        this.audioData2 = audioData2;
        this.duration = duration;
        // Without an explicit animatorId, the state Id doubles as the animator state name that
        // OnEnter hashes and plays.
        this.animatorId = animatorId ?? id;
        this.needFaceToTarget = needFaceToTarget;
        this.audioDataLoop = audioDataLoop;
        this.Id = id;
        animator = context.Animator;
        audioManager = context.AudioManagerFmod;
    }

    public override void OnEnter()
    {
        StartTime = Time.time;
        animator.Play(Animator.StringToHash(animatorId));
        if (audioData2 != null)
            audioManager.Play(audioData2);
        audioManager.Play(audioData);
        if (audioDataLoop != null)
            audioLoop = audioManager.Play(audioDataLoop);
    }

    public override void Tick()
    {
        if (needFaceToTarget)
        {
            var controlerTransform = animator.transform;
            // Offset from this animator to the target; its x sign drives the facing applied
            // through the x scale below, while y and z scale stay 1.
            var localScale = enemyContext.Target.Value.position - controlerTransform.position;
            controlerTransform.localScale = new Vector3(MyNumber.ToNearestOne(localScale.x), 1, 1);
        }
    }

    public override void OnExit()
    {
        audioLoop.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
        audioLoop.release();
        base.OnExit();
    }
}
