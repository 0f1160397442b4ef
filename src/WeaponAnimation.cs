/*
 * Drives a weapon's Animator through prepare, attack, return and thrust states, setting the
 * direction, movement and speed parameters before each state is played. Charge states are slowed
 * so that their clip spans the equipped weapon's MaxChargeSeconds: clip length divided by charge
 * time, times the Speed multiplier. PlayPrepare starts a coroutine that waits until the animator
 * has really entered Prepare before it sets that rate, and stops any earlier one. Attacks also
 * show the trail view, which an animation event can reverse.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class WeaponAnimation : MonoBehaviour
{
    public const string PrepareAnimationName = "Prepare";
    public const string PrepareFirstTimeAnimationName = "PrepareFirstTime";
    public const string AttackAnimationName = "Attack";
    public const string ReturnAnimationName = "Return";
    public const string ReturnFromPrepareAnimationName = "ReturnFromPrepare";
    public const string ThrustAnimationName = "Thrust";
    public const string ThrustCloseAnimationName = "ThrustClose";
    
    /// <summary>
    /// Events from clips whose blend weight is 0.5 or less are ignored, so a clip that is mostly
    /// blended out does not reverse the trail.
    /// </summary>
    private const float AnimatorEventThreshold = 0.5f;

    [SerializeField] private Animator animator;
    [SerializeField] private WeaponView weaponView;
    [SerializeField] private WeaponTrailView weaponTrailView;
    
    private float speed = 1f;
    private Coroutine setAnimationSpeedCoroutine;
    
    public Animator Animator => animator;
    public WeaponTrailView WeaponTrailView => weaponTrailView;
    
    public RuntimeAnimatorController AnimatorController
    {
        get => animator.runtimeAnimatorController; 
        set => animator.runtimeAnimatorController = value;
    }

    public float Speed
    {
        get => speed;
        set => speed = value;
    }
    
    /// <summary>
    /// The as cast gives null for equipment that is not a Weapon, which makes this throw, so a
    /// Weapon must be equipped.
    /// </summary>
    private float MaxChargeSeconds => (weaponView.Equipment as Weapon).MaxChargeSeconds;
    
    public void PlayPrepare(AttackDirection attackDirection, Vector2 movementDirection)
    {
        Play(PrepareAnimationName, attackDirection, movementDirection, 0f);
        
        if (setAnimationSpeedCoroutine != null)
        {
            StopCoroutine(setAnimationSpeedCoroutine);
        }
        
        setAnimationSpeedCoroutine = StartCoroutine(SetAnimationSpeedRoutine(PrepareAnimationName));
    }

    public void PlayPrepareThrustClose(string animation)
    {
        // Example: a 0.5 s clip and a 2 s charge give 0.25, so the clip lasts the whole charge;
        // Speed then scales that rate.
        var pauseAnimationSpeed = GetDuration(animation) / MaxChargeSeconds;
        animator.Play(animation);
        animator.SetFloat("animationSpeed", pauseAnimationSpeed * speed);
    }

    public void PlayPrepareFirstTime(AttackDirection attackDirection, Vector2 movementDirection)
    {
        float animationDuration = GetDuration(PrepareFirstTimeAnimationName);
        var pauseAnimationSpeed = animationDuration / MaxChargeSeconds;
        Play(PrepareFirstTimeAnimationName, attackDirection, movementDirection, pauseAnimationSpeed);
    }

    public void PlayAttack(AttackDirection attackDirection, Vector2 movementDirection)
    {
        weaponTrailView.ResetReverse();
        var attackAnimationName = "";

        // Thrust and ThrustClose have their own states; every other direction uses the shared
        // Attack state and is told apart by the direction parameter.
        switch (attackDirection)
        {
            case AttackDirection.Thrust:
                attackAnimationName = ThrustAnimationName;
                break;
            case AttackDirection.ThrustClose:
                attackAnimationName = ThrustCloseAnimationName;
                break;
            default:
                attackAnimationName = AttackAnimationName;
                break;
        }
        
        Play(attackAnimationName, attackDirection, movementDirection);
        // The trail length comes from the Attack clip, even for thrusts.
        var attackAnimationLength = GetDuration(AttackAnimationName);
        weaponTrailView.Show(weaponView.Equipment as Weapon, attackDirection, movementDirection, attackAnimationLength);
    }

    public void PlayReturnFromAttack(AttackDirection attackDirection, Vector2 movementDirection)
    {
        Play(ReturnAnimationName, attackDirection, movementDirection);
    }
    
    public void ForceSetReturnFromAttack(AttackDirection attackDirection, Vector2 movementDirection)
    {
        // A normalized time of 1 starts Return at its end, so the final pose appears at once.
        Play(ReturnAnimationName, attackDirection, movementDirection, time: 1f);
    }
    
    public void PlayReturnFromPrepare(AttackDirection attackDirection, Vector2 movementDirection)
    {
        Play(ReturnFromPrepareAnimationName, attackDirection, movementDirection);
    }

    public void ReverseTrail(AnimationEvent animationEvent)
    {
        if (animationEvent.animatorClipInfo.weight > AnimatorEventThreshold)
        {
            weaponTrailView.Reverse();
        }
    }

    private void Play(
        string animationName,
        AttackDirection attackDirection,
        Vector2 movementDirection, 
        float speed = 1f, 
        float time = 0f)
    {
        // The enum's numeric value is written as the direction parameter, so reordering
        // AttackDirection changes which clip is chosen.
        animator.SetFloat("direction", (float)attackDirection);
        animator.SetFloat("animationSpeed", speed * this.speed);
        
        // Movement parameters are written only when the weapon is not rotated; otherwise the
        // values from an earlier call stay in the animator.
        if (!(weaponView.Equipment as Weapon).IsRotated)
        {
            movementDirection = MyVector.AbsX(movementDirection);
            animator.SetFloat("movementDirectionX", movementDirection.x);
            animator.SetFloat("movementDirectionY", movementDirection.y);
        }
        
        animator.Play(animationName, 0, time);
    }
    
    private void Play(
        string animationName,
        AttackDirection attackDirection, 
        float speed = 1f)
    {
        Play(animationName, attackDirection, Vector2.zero, speed);
    }

    /// <summary>
    /// Returns the length in seconds of the first controller clip whose name contains the text;
    /// Prepare also matches PrepareFirstTime clips, and when nothing matches, reading length on
    /// null throws.
    /// </summary>
    private float GetDuration(string animationName)
    {
        return animator.runtimeAnimatorController.animationClips
            .FirstOrDefault(clip => clip.name.Contains(animationName))
            .length;
    }

    private IEnumerator SetAnimationSpeedRoutine(string animationName)
    {
        AnimationClip currentAnimation;
        
        // Polls each frame until the Prepare state is current and its heaviest clip's name
        // contains Prepare, since a state started with Play is not reported as current straight
        // away.
        do
        {
            currentAnimation = GetCurrentAnimation(animationName);
            
            yield return new WaitForEndOfFrame();
        }
        while (currentAnimation == null || !currentAnimation.name.Contains(animationName));

        // Uses the clip the blend is really playing: a 1 s clip over a 4 s charge gives 0.25.
        var chargeAnimationSpeed = currentAnimation.length / MaxChargeSeconds;
        animator.SetFloat("animationSpeed", chargeAnimationSpeed * speed);
    }

    /// <summary>
    /// Returns null unless layer 0 is in the named state; otherwise returns the clip with the
    /// largest blend weight.
    /// </summary>
    private AnimationClip GetCurrentAnimation(string blendTreeName)
    {
        if (!animator.GetCurrentAnimatorStateInfo(0).IsName(blendTreeName))
        {
            return null;
        }

        var clipInfoList = new List<AnimatorClipInfo>(animator.GetCurrentAnimatorClipInfo(0));
        // Sorting by descending weight puts the dominant clip first; an empty clip list would make
        // index 0 throw.
        clipInfoList.Sort(SortByWeight);

        return clipInfoList[0].clip;

        int SortByWeight(AnimatorClipInfo left, AnimatorClipInfo right) =>
            (left.weight > right.weight) ? -1 : 1;
    }
}
