/*
 * Keeps an enemy in its idle animation. OnEnter plays it and starts an optional loop, and each
 * Tick restarts it whenever another clip is showing. When a target exists, Tick can mirror the
 * body toward it and plays a one-shot sound at most once per audioStep() seconds. IsPerforming is
 * always true, so the state never ends by itself and other code must switch away from it.
 */
using System;
using FMOD.Studio;
using FMODUnity;
using Managers;
using Models;
using UnityEngine;
using VikingCrew.Tovarisch.Extensions;
using Random = UnityEngine.Random;

public class IdleStateAI : State
{
    public float StartTime;

    private EnemyStateBehaviour enemyContext;

    private readonly bool needFaceToTarget;

    private readonly FmodAudioData audioDataShot;

    private readonly FmodAudioData audioDataLoop;

    private readonly Func<float> audioStep;

    private readonly string animatorId;

    private Animator animator;

    private AudioManagerFmod audioManager;

    private EventInstance audioLoop;

    private float audioLastTime;

    public override string Id { get; }

    public override bool IsPerforming => true;

    private Transform target => enemyContext.Target.Value;

    public IdleStateAI(EnemyStateBehaviour context,
        FmodAudioData audioDataShot,
        Func<float> audioStep,
        string id = "Idle",
        FmodAudioData audioDataLoop = null,
        string animatorId = null,
        bool needFaceToTarget = true) : base(id, context)
    {
        enemyContext = context;
        animator = context.Animator;
        audioManager = context.AudioManagerFmod;
        this.audioDataShot = audioDataShot;
        this.audioDataLoop = audioDataLoop;
        this.audioStep = audioStep;
        this.animatorId = animatorId ?? id;
        this.needFaceToTarget = needFaceToTarget;
        Id = id;
    }

    public override void Tick()
    {
        Transform currentTarget = target;
        
        AnimatorClipInfo[] clipInfo = animator.GetCurrentAnimatorClipInfo(0);
        // Restarts the idle state if layer 0 shows a clip with a different name or no clip at all,
        // so idle resumes after anything else overrides it.
        if (clipInfo is {Length: > 0})
        {
            if (clipInfo[0].clip.name != animatorId)
            {
                animator.Play(animatorId);
            }
        }
        else
        {
            animator.Play(animatorId);
        }
        
        // With no target, both facing and the periodic sound are skipped.
        if (currentTarget == null)
        {
            return;
        }

        Transform animatorTransform = animator.transform;

        // With needFaceToTarget off, the current facing is left as it is.
        if (needFaceToTarget)
        {
            animatorTransform.localScale = new Vector3(
                (currentTarget.position - animatorTransform.position).x.ToNearestOne(), 1f, 1f);
        }

        if (Time.time >= audioLastTime + audioStep())
        {
            audioManager.Play(audioDataShot);
            audioLastTime = Time.time;
        }
    }

    public override void OnEnter()
    {
        StartTime = Time.time;
        
        animator.Play(Animator.StringToHash(animatorId));
        
        audioLoop = audioManager.Play(audioDataLoop);
    }

    public override void OnExit()
    {
        audioLoop.stop(STOP_MODE.ALLOWFADEOUT);
        audioLoop.release();
    }
}
