/*
 * Charges a jump while the bow is shown. OnEnter records the start time and swaps the weapon for
 * the bow. Tick adds frame time to the bow's charge and updates facing and animation, and
 * FixedTick moves the body at the injected speed, capped at 6. OnExit stores Direction, the jump
 * vector read afterwards: the full offset to the target when it lies strictly between the min and
 * max jump distances, otherwise the looking direction scaled by the min distance.
 */
using System;
using Managers;
using Managers.Target;
using UnityEngine;

public class PrepareJumpStatePlayer : State
{
    private PlayerStateBehaviour playerContext;      
    private Transform transform;
    private Vector2 shootDirection;
    private TargetManager targetManager;
    private StatsManagerPlayer statsManager;
    private Rigidbody2D rb;
    private Animator animator;
    private readonly Func<float> speed;
    private Vector3 direction;
    private float minJumpDistance;
    private float maxJumpDistance;
    private float startTime;
    private string movementAnimationId;
    private string idleAnimationId;

    public override string Id { get; }
    private BowView bowView => playerContext.BowView;
    private Vector2 movement => playerContext.PlayerInputManager.Movement.Value;
    /// <summary>
    /// A new closure is returned on each access and evaluated when called, so it uses the positions
    /// at that moment. With min 2 and max 8, a target 5 away is valid, while one exactly 2 or 8
    /// away is not.
    /// </summary>
    public Func<bool> IsAbileToJump => 
        () => targetManager.Target.Value != null
              && Vector3.Distance(targetManager.Target.Value.position, transform.position) 
              > minJumpDistance
              && Vector3.Distance(targetManager.Target.Value.position, transform.position) 
              < maxJumpDistance;
    private float duration => playerContext.StatsManagerPlayer.ShootStats.ShootDurationMultiplier.Value;

    /// <summary>
    /// True once the accumulated bow charge reaches the bow's minimum charge time.
    /// </summary>
    public override bool IsPerforming => bowView != null &&  bowView.AttackCharge.Value >= bowView.Bow.MinChargeSeconds;
    /// <summary>
    /// Measures time elapsed since OnEnter rather than the accumulated charge value.
    /// </summary>
    public bool IsCharged => Time.time > startTime + bowView.Bow.MaxChargeSeconds;
    public bool IsMaxCharge => bowView != null && bowView.AttackCharge.IsMaxValue;

    public Vector3 Direction => direction;

    public PrepareJumpStatePlayer(PlayerStateBehaviour context, float minJumpDistance, 
        float maxJumpDistance, Func<float> speed, string id, string movementAnimationId, string idleAnimationId) 
        : base(id, context)
    {
        playerContext = context;
        targetManager = context.TargetManager;
        transform = context.transform;
        this.speed = speed;
        animator = context.Animator;
        rb = context.Rigidbody;
        statsManager = context.StatsManagerPlayer;
        this.minJumpDistance = minJumpDistance;
        this.maxJumpDistance = maxJumpDistance;
        this.movementAnimationId = movementAnimationId;
        this.idleAnimationId = idleAnimationId;
        Id = id;
    }

    public override void OnEnter()
    {
        // Without a bow, the start time is not reset and the weapon stays visible.
        if (bowView == null)
        {
            return;
        }
        startTime = Time.time;
        playerContext.WeaponView.Hide();
        bowView.Show();
    }

    public override void Tick()
    {
        if (bowView != null)
        {
            // Charge grows by unscaled frame time here, one unit per second.
            bowView.AttackCharge.ChangeAt(Time.deltaTime);
        }

        var lookingDirection = targetManager.Direction.Value;
        // With a zero looking direction the previous facing parameters are left in place.
        if (lookingDirection != Vector2.zero)
        {
            animator.SetFloat("moveX", lookingDirection.x);
            animator.SetFloat("moveY", lookingDirection.y);
            animator.SetFloat("directionY",
                MyNumber.ToNearestOne(lookingDirection.y));
        }

        var animationId = movement != Vector2.zero ? movementAnimationId : idleAnimationId;
        animator.Play(Animator.StringToHash(animationId));
    }
    
    public override void FixedTick()
    {
        rb.AddForce(movement * speed());
        rb.velocity = Vector3.ClampMagnitude(rb.velocity, 6);
    }

    public override void OnExit()
    {
        // Read after exit through Direction. For example, no valid target, a looking direction of
        // (0,1) and a min distance of 2 give (0,2,0).
        direction = IsAbileToJump()
            ? targetManager.Target.Value.position - playerContext.transform.position
            : (Vector3) (targetManager.Direction.Value * minJumpDistance);
    }
}
