/*
 * Runs the weapon's return-from-attack phase while the player keeps walking. OnEnter faces the
 * body animator toward the target (or the supplied direction), tells the weapon view to return,
 * and times the state from the weapon animator's return clip. The same duration is handed to the
 * arm switch, and a sorting-layer offset is added for the primary weapon. Tick and FixedTick drive
 * the body animation, throttled audio and input-driven movement until IsPerforming turns false.
 * OnExit resets the weapon direction only when the full duration elapsed, then removes the layer
 * offset and re-enables the body directional transforms.
 */
using System;
using System.Linq;
using Models;
using UnityEngine;

public class ReturnStatePlayer : State
{
    private const float throttleAudioTime = 0;

    private readonly PlayerStateBehaviour playerContext;
    private readonly DirectionalTransform[] bodyDirectionalTransforms;
    
    private readonly Animator animator;
    private readonly Rigidbody2D rb;
    private readonly Managers.AudioManagerFmod audioManager;

    private readonly FmodAudioData fmodAudioData;

    private readonly Func<float> audioStep;
    private Func<UnityEngine.Vector2> direction;
    
    private readonly string animatorIdleId;
    private readonly string animatorMovementId;
    
    /// <summary>
    /// Re-evaluates the delegate on every access, so it always reads the animator of whichever
    /// weapon view is current at that moment.
    /// </summary>
    Animator weaponAnimator => currentWeaponView().Animator;
    
    private Func<WeaponView> currentWeaponView;
    
    private float duration;
    private float startTime;
    private float audioLastTime;
    
    public ReturnStatePlayer(PlayerStateBehaviour context, DirectionalTransform[] bodyDirectionalTransforms,
        Func<UnityEngine.Vector2> direction, FmodAudioData fmodAudioData, Func<float> audioStep,
        Func<WeaponView> currentWeaponView,
        string id, string animatorIdleId, string animatorMovementId) : base(id, context)
    {
        playerContext = context;
        
        animator = context.Animator;
        rb = context.Rigidbody;
        audioManager = context.AudioManagerFmod;

        this.bodyDirectionalTransforms = bodyDirectionalTransforms;

        this.currentWeaponView = currentWeaponView;
        this.audioStep = audioStep;

        this.fmodAudioData = fmodAudioData;

        this.animatorIdleId = animatorIdleId;
        this.animatorMovementId = animatorMovementId;
        this.direction = direction;
        Id = id;
    }
    
    public override string Id { get; }
    
    /// <summary>
    /// Inclusive end: with startTime 10 and duration 0.5, the state reports performing through
    /// Time.time 10.5.
    /// </summary>
    public override bool IsPerforming => Time.time <= startTime + duration;

    public override void Tick()
    {
        UnityEngine.Transform target = playerContext.TargetManager.Target.Value;
        UnityEngine.Vector2 movement = playerContext.PlayerInputManager.Movement.Value;
        
        // Only an exactly zero input vector selects idle; any non-zero stick drift plays the
        // movement state.
        animator.Play(movement == UnityEngine.Vector2.zero ? Animator.StringToHash(animatorIdleId) : Animator.StringToHash(animatorMovementId));

        if (target != null)
        {
            // Dot of the vector to the target with the input: target at (3,0) and movement (-1,0)
            // give -3, so isSameDirection becomes 0; a perpendicular input gives 0 and counts as
            // same direction.
            float direction = UnityEngine.Vector2.Dot(target.position.ToVector2() - animator.transform.position.ToVector2(), movement);

            // Convert.ToSingle on a bool yields 1 or 0, which the animator parameter expects.
            animator.SetFloat("isSameDirection", Convert.ToSingle(direction >= 0));
            animator.SetFloat("hasTarget", 1);
        }
        else
        {
            animator.SetFloat("hasTarget", 0);
        }
        
        // The interval is read each tick, so a changing step takes effect at once. audioLastTime
        // is not reset on entry, so a sound can play on the first tick if the step has already
        // passed.
        if (Time.time >= audioLastTime + audioStep())
        {
            audioManager.Play(fmodAudioData);
            audioLastTime = Time.time;
        }
    }

    public override void FixedTick()
    {
        UnityEngine.Vector2 movement = playerContext.PlayerInputManager.Movement.Value;
        rb.AddForce(movement * playerContext.StatsManager.Speed.Value);
        // Caps speed at 6 after the force is added, so higher speed stats only change acceleration
        // up to that cap.
        rb.velocity = UnityEngine.Vector3.ClampMagnitude(rb.velocity, 6);
    }

    public override void OnEnter()
    {
        startTime = Time.time;
        
        UnityEngine.Transform target = playerContext.TargetManager.Target.Value;
        // Evaluated once here; the same value is the fallback facing and the direction used for
        // the sorting-layer offset.
        UnityEngine.Vector2 direction = this.direction();

        if (target != null)
        {
            UnityEngine.Vector2 directionToTowards = (target.position.ToVector2() - animator.transform.position.ToVector2());
            animator.SetFloat("moveX", directionToTowards.x);
            animator.SetFloat("moveY", directionToTowards.y);
            animator.SetFloat("directionY", directionToTowards.y.ToNearestOne());
        }
        else
        {
            animator.SetFloat("moveX", direction.x);
            animator.SetFloat("moveY", direction.y);
            animator.SetFloat("directionY", direction.y.ToNearestOne());
        }
        
        // Return runs before GetDuration, whose fallback reads the weapon animator's current state
        // name.
        Return();
        duration = GetDuration();
        
        ToggleDirection();
        
        playerContext.PlayerArms.SwitchArms(new Player.PlayerArms.SwitchArmsData(duration));
        
        playerContext.PrimaryDirectionalSpriteSortings.ForEach(x => x.AddLayer(playerContext.AdditionalLayerForPrimaryWeapon, direction));
        currentWeaponView?.Invoke().AttackCharge.Reset();
    }

    public override void OnExit()
    {
        // Resets the weapon direction only after the full duration; an interrupted return keeps
        // the toggled direction.
        if (!IsPerforming)
            ResetDirection();
        
        if (currentWeaponView != null) currentWeaponView().IsPerfectAvailable.Value = false;
        // Cancels the entry offset by adding its negative, re-reading the direction delegate at
        // exit time.
        playerContext.PrimaryDirectionalSpriteSortings.ForEach(x => x.AddLayer(-playerContext.AdditionalLayerForPrimaryWeapon, direction()));
        
        EnablePlayerRotation();
    }

    private void Return()
    { 
        UnityEngine.Vector2 direction = this.direction();

        if(currentWeaponView != null) currentWeaponView().ReturnFromAttack(direction);
    }

    private void ResetDirection()
    {
        currentWeaponView?.Invoke().ResetDirection();
    }

    private void ToggleDirection()
    {
        currentWeaponView?.Invoke().ToggleDirection();
    }

    private float GetDuration()
    {
        // Takes the first controller clip whose name contains "Return" and uses its length in
        // seconds; otherwise it asks the weapon animator for the length of its current state.
        AnimationClip clip = weaponAnimator.runtimeAnimatorController.animationClips.FirstOrDefault(clip => clip.name.Contains("Return"));
        return clip != null ? clip.length : weaponAnimator.GetDuration(weaponAnimator.GetCurrentName());
    }

    private void EnablePlayerRotation()
    {
        // Each transform is re-enabled and refreshed immediately, so the body snaps to the current
        // facing without waiting a frame.
        foreach (DirectionalTransform bodyDirectionalTransform in bodyDirectionalTransforms)
        {
            bodyDirectionalTransform.enabled = true;
            bodyDirectionalTransform.UpdateTransform();
        }
    }
}
