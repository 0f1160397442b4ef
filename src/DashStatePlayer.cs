/*
 * Implements the player's dash. On entry it pays the dash stamina cost, applies one impulse along
 * the supplied direction, points the animator that way, plays its clip and sound, and resets a
 * pending charge when the previous state was charging. IsPerforming stays true until the fixed
 * duration has passed since entry. The constructor also watches state changes and switches the
 * arms whenever the player leaves the aim or shoot state.
 */
using System;
using DG.Tweening;
using Managers;
using Models;
using States.Player;
using UniRx;
using UnityEngine;

public class DashStatePlayer : State
{
    public float StaminaCost => staminaCost;
    public override bool IsPerforming => Time.time <= startTime + duration;
    
    public override string Id { get; }

    private readonly PlayerStateBehaviour playerContext;
    private readonly Animator animator;
    private readonly Rigidbody2D rb;
    private readonly AudioSource audioSource;
    private readonly EffectManager effectManager;
    private readonly StatsManagerPlayer statsManager;
    private readonly Func<Vector2> direction;
    private readonly Func<bool> isPreviousStateCharging;
    private readonly Action resetCharge;
    private readonly float force;
    private readonly float duration;
    private readonly string animatorId;
    private readonly FmodAudioData fmodAudioData;
    private float staminaCost => playerContext.StatsManagerPlayer.DashStaminaCost.Value;
    private float startTime;

    public DashStatePlayer(PlayerStateBehaviour context, EffectManager effectManager, Func<Vector2> direction,
        Func<bool> isPreviousStateCharging, Action resetCharge, float force, float duration, string id,
        string animatorId = null, FmodAudioData fmodAudioData = null)
        : base(id, context)
    {
        this.playerContext = context;
        this.animator = context.Animator;
        this.rb = context.Rigidbody;
        this.statsManager = context.StatsManagerPlayer;
        this.audioSource = context.AudioContainer.commonAudioSource;
        this.effectManager = effectManager;

        this.direction = direction;
        this.isPreviousStateCharging = isPreviousStateCharging;
        this.resetCharge = resetCharge;
        this.force = force;
        this.duration = duration;
        this.animatorId = animatorId ?? id;
        this.fmodAudioData = fmodAudioData;
        Id = id;

        // Pairwise pairs each state with the one before it. The subscription lives as long as the
        // context through AddTo, and it fires on any change away from AimStatePlayer or
        // ShootStatePlayer, not only on changes into the dash.
        context.CurrentState.Pairwise()
            .Where(x => x.Previous != null &&
                        (x.Previous.GetType() == typeof(AimStatePlayer) ||
                         x.Previous.GetType() == typeof(ShootStatePlayer)))
            .Subscribe(_ =>
            {
                playerContext.PlayerArms.SwitchArms(new(duration, false));
            }).AddTo(context);
    }

    public override void OnEnter()
    {
        startTime = Time.time;
        statsManager.Stamina.ChangeAt(-StaminaCost);
        // The sign of the speed stat flips or zeroes the dash. Speed −3 reverses the direction,
        // while speed 0 yields a zero vector whose normalized form is zero, so no impulse is
        // applied.
        var localDirection = this.direction() * (float)Math.Sign(statsManager.Speed.Value);
        // Normalizing makes the impulse size equal to force regardless of the input vector's
        // length.
        rb.AddForce(localDirection.normalized * force, ForceMode2D.Impulse);
        
        animator.SetFloat("moveX", localDirection.x);
        animator.SetFloat("moveY", localDirection.y);
        animator.SetFloat("directionY", MyNumber.ToNearestOne(localDirection.y));
        animator.Play(Animator.StringToHash(animatorId));
        
        playerContext.AudioManagerFmod.Play(fmodAudioData);
        
        if (isPreviousStateCharging())
        {
            resetCharge();
        }
    }
}
