/*
 * Drives the player's bow draw-and-release state. While it is active, each frame turns the
 * animator toward the current target, plays a moving or idle clip, grows the bow's attack charge
 * and lets the bow view show its charged look, while FixedTick pushes the body from movement
 * input. OnEnter starts the perfect-timing window and blocks arm switching. OnExit fires the shot
 * when isAbleToShoot allows, after ApplyPerfectModifier, then unblocks the arms and clears the
 * charge. Each shot is published through subjects according to whether it was perfect, fully
 * charged or neither.
 */
using System;
using Managers;
using Managers.Target;
using Projectiles;
using UniRx;
using UnityEngine;
using Zenject;

public class BowAttackStatePlayer : State
{
    /// <summary>
    /// Each of the three subjects gets one call per projectile: this one when IsPerfect holds at
    /// release, OnChargedShoot when the charge is at its maximum, and OnAltShoot for every
    /// projectile.
    /// </summary>
    public Subject<Projectile> OnPerfectShoot;
    public Subject<Projectile> OnChargedShoot;
    public Subject<Projectile> OnAltShoot = new();

    private PlayerStateBehaviour playerContext;
    private Animator animator;
    private Transform transform;
    private Vector2 shootDirection;

    private Func<bool> isAbleToShoot;
    private Func<float> perfectTimingDuration;
    private readonly Func<float> maxChargeDamageMultiplier;
    private readonly Func<float> perfectMultiplier;
    private IFactory<Vector2, Projectile> arrowFactory;
    private TargetManager targetManager;
    private StatsManagerPlayer statsManager;
    private PerfectTimer perfectTimer;
    private Rigidbody2D rb;
    private readonly Func<float> speed;
    private string movementAnimationId;
    private string idleAnimationId;
    private float duration =>
        playerContext.StatsManagerPlayer.ShootStats.ShootDurationMultiplier.Value;
    private float attackChargeMaxValue;
    private const float delayBetweenShoot = 0.35f;
    public override string Id { get; }
    private BowView bowView => playerContext.BowView;
    private BowWeaponView weaponView => playerContext.BowWeaponView;

    public PerfectTimer PerfectTimer => perfectTimer;

    /// <summary>
    /// attackChargeMaxValue is only set in OnEnter, so before the first entry it is zero and any
    /// non-negative charge counts as maximum.
    /// </summary>
    public bool IsMaxCharge => weaponView != null && weaponView.AttackCharge.Value >= attackChargeMaxValue;

    /// <summary>
    /// True only inside the perfect timer's window, with the attack input no longer held, and with
    /// both the bow view and the player context allowing perfect shots.
    /// </summary>
    public bool IsPerfect =>
        weaponView != null && perfectTimer.IsPerfect && !isAttacking && weaponView.HasPerfect && hasPerfect;

    public override bool IsPerforming =>
        weaponView != null && weaponView.AttackCharge.Value >= weaponView.Bow.MinChargeSeconds;

    private float staminaCost => playerContext.StatsManagerPlayer.ShootStats.ShootStaminaCost.Value;
    private bool isAttacking => playerContext.PlayerInputManager.Attack.Value;
    private bool hasPerfect => playerContext.HasPerfectShoot;
    private Vector2 movement => playerContext.PlayerInputManager.Movement.Value;

    public BowAttackStatePlayer(PlayerStateBehaviour context, IFactory<Vector2, Projectile> arrowFactory,
        Func<float> speed, Func<bool> isAbleToShoot, Func<float> perfectTimingDuration,
        Func<float> maxChargeDamageMultiplier, Func<float> perfectMultiplier,
        string id, string movementAnimationId, string idleAnimationId) : base(id, context)
    {
        playerContext = context;
        animator = context.Animator;
        rb = context.Rigidbody;
        targetManager = context.TargetManager;
        transform = context.transform;
        statsManager = context.StatsManagerPlayer;
        this.arrowFactory = arrowFactory;
        this.speed = speed;
        this.isAbleToShoot = isAbleToShoot;
        this.perfectTimingDuration = perfectTimingDuration;
        this.maxChargeDamageMultiplier = maxChargeDamageMultiplier;
        this.perfectMultiplier = perfectMultiplier;
        this.movementAnimationId = movementAnimationId;
        this.idleAnimationId = idleAnimationId;
        OnPerfectShoot = new Subject<Projectile>();
        OnChargedShoot = new Subject<Projectile>();
        perfectTimer = new PerfectTimer();
        Id = id;
    }

    public override void Tick()
    {
        var direction = targetManager.Direction.Value;
        if (direction != Vector2.zero)
        {
            animator.SetFloat("hasTarget", 1);
            animator.SetFloat("moveX", direction.x);
            animator.SetFloat("moveY", direction.y);
            animator.SetFloat("directionY", MyNumber.ToNearestOne(direction.y));
        }

        var animString = movement != Vector2.zero ? movementAnimationId : idleAnimationId;
        animator.Play(Animator.StringToHash(animString));

        if (weaponView != null)
        {
            // The charge changes by frame time scaled by the shoot duration multiplier, so a
            // multiplier of 2 charges twice as fast.
            weaponView.AttackCharge.ChangeAt(Time.deltaTime * duration, false);
            weaponView.IsPerfectAvailable.Value = perfectTimer.IsPerfect && weaponView.HasPerfect && hasPerfect;
        }

        // The visual charge starts at 65% of the scaled minimum. With MinChargeSeconds 1 and a
        // multiplier of 2, the threshold is 1 / 2 * 0.65 = 0.325.
        if (weaponView != null &&
            weaponView.AttackCharge.Value >= weaponView.Bow.MinChargeSeconds / duration * .65f)
        {
            weaponView.Charge();
        }
    }

    public override void FixedTick()
    {
        var movement = this.movement;
        // Force scales with the input magnitude, and velocity is then capped at 6 units per
        // second, so continuous force cannot accelerate the body without bound.
        rb.AddForce(movement * speed());
        rb.velocity = Vector3.ClampMagnitude(rb.velocity, 6f);
    }

    public override void OnEnter()
    {
        if (weaponView == null) return;

        perfectTimer.Start(0, weaponView.AttackCharge.MaxValue.Value, perfectTimingDuration());

        // Arm switching stays blocked until OnExit clears it, so arms cannot be switched while
        // this state is active.
        playerContext.PlayerArms.SwitchIsBlocked = true;
        // The full-charge point is extended by the perfect window when the bow has one. For
        // example, MaxChargeSeconds 1.5 with a 0.2 window gives 1.7.
        attackChargeMaxValue = weaponView.Bow.MaxChargeSeconds;
        if (weaponView.Bow.HasPerfect)
        {
            attackChargeMaxValue += perfectTimingDuration();
        }

        weaponView.Show();
        weaponView.SetActiveLookingDirection(true);
        weaponView.SetActiveDirectionalScaling(false);
        playerContext.PlayerArms.Reset();
        if (bowView != null)
        {
            bowView.Hide();
        }
    }

    public override void OnExit()
    {
        if (weaponView == null) return;

        // ApplyPerfectModifier runs before Shoot, so the charge modifier is already set when the
        // bow's shoot logic creates projectiles.
        if (isAbleToShoot())
        {
            ApplyPerfectModifier();
            Shoot();
        }

        weaponView.SetActiveLookingDirection(false);
        weaponView.SetActiveDirectionalScaling(true);

        playerContext.PlayerArms.SwitchIsBlocked = false;
        weaponView.AttackCharge.Reset();
        weaponView.Release();
        weaponView.IsPerfectAvailable.Value = false;
    }

    private void Shoot()
    {
        if (weaponView == null) return;

        // The bow's ShootLogic decides how many projectiles one release yields. Each projectile is
        // published separately below, while stamina is paid once per release.
        var projectiles = weaponView.Bow.ShootLogic.Shoot(targetManager, arrowFactory, transform.gameObject,
            statsManager);
        foreach (var projectile in projectiles)
        {
            if (IsPerfect)
            {
                OnPerfectShoot.OnNext(projectile);
            }

            OnAltShoot.OnNext(projectile);

            // This uses the charge's own IsMaxValue, so the check is against AttackCharge.MaxValue
            // rather than attackChargeMaxValue.
            if (weaponView.AttackCharge.IsMaxValue)
            {
                OnChargedShoot.OnNext(projectile);
            }
        }

        statsManager.Stamina.ChangeAt(-staminaCost);
        weaponView.Release();
        weaponView.AttackCharge.Reset();
    }

    private void ApplyPerfectModifier()
    {
        if (weaponView == null) return;

        bool isPerfect = IsPerfect;
        weaponView.IsPerfectAvailable.Value = isPerfect;

        // Example: a max-charge multiplier of 2 and a perfect multiplier of 1.5 give a
        // ChargeModifier of 3. Outside the perfect window the modifier is left unchanged.
        if (IsPerfect)
        {
            weaponView.ChargeModifier.Value = maxChargeDamageMultiplier() * perfectMultiplier();
        }
    }
}
