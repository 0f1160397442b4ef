/*
 * Charges the player's current bow while this state is active. OnEnter readies the bow and sets
 * the charge ceiling. Tick drives the aim animations, grows the charge and flags the perfect
 * window, and FixedTick moves the player at the aiming speed. OnExit fires when allowed, then
 * resets the charge, the perfect flag and the arm blocking that the state shares with the bow and
 * arms. OnEnter and OnExit do nothing without a bow, and Tick then only animates.
 */
using System;
using Managers;
using Managers.Target;
using Projectiles;
using UniRx;
using UnityEngine;
using Zenject;

/// <summary>
/// The secondary bow's aim-and-shoot state (Archer, Knight, Wizard, Rogue, Recruit, Axeman): while held it charges the
/// player's <see cref="BowView"/>, on exit it shoots that bow's projectiles when <c>isCanChangeState</c> allows, with
/// <see cref="OnShoot"/> for every projectile it shoots. <see cref="BowAttackStatePlayer"/> does the same for the
/// primary <see cref="BowWeaponView"/>.
/// </summary>
public class ShootStatePlayer : State
{
    /// <summary>
    /// These are raised per projectile of a perfect shot, before OnShoot; OnChargedShoot follows
    /// when the charge was at its maximum.
    /// </summary>
    public Subject<Projectile> OnPerfectShoot = new Subject<Projectile>();
    public Subject<Projectile> OnChargedShoot = new Subject<Projectile>();
    private readonly Subject<Projectile> onShoot = new Subject<Projectile>();
    public IObservable<Projectile> OnShoot => onShoot;

    private readonly PlayerStateBehaviour playerContext;
    private readonly Animator animator;
    private readonly Transform transform;
    private readonly Rigidbody2D rb;
    private readonly TargetManager targetManager;
    private readonly StatsManagerPlayer statsManager;
    private readonly IFactory<Vector2, Projectile> arrowPool;
    private readonly Func<float> moveSpeedGetter;
    private readonly Func<bool> isCanChangeState;
    private readonly Func<float> getPerfectTimerDuration;
    private readonly Func<float> getMaxChargeTimerDuration;
    private readonly Func<float> getPerfectDamageMultiplier;
    private readonly string runAnimationName;
    private readonly string idleAnimationName;
    private readonly PerfectTimer perfectTimer = new PerfectTimer();
    /// <summary>
    /// Set on each entry to the bow's MaxChargeSeconds, plus the perfect window when the bow has
    /// one, e.g. 1.0 + 0.2 = 1.2.
    /// </summary>
    private float attackChargeMaxValue;

    public override string Id { get; }
    public PerfectTimer PerfectTimer => perfectTimer;

    public bool IsMaxCharge => bowView != null && bowView.AttackCharge.Value >= attackChargeMaxValue;

    /// <summary>
    /// A perfect shot needs the timer inside its window, the attack button released, and both the
    /// bow and the player allowing perfect shots.
    /// </summary>
    public bool IsPerfect =>
        bowView != null && perfectTimer.IsPerfect && !isAttacking && bowView.HasPerfect && hasPerfect;

    public override bool IsPerforming =>
        bowView != null && bowView.AttackCharge.Value >= bowView.Bow.MinChargeSeconds;

    /// <summary>
    /// Read from the player on every access, so the state follows whichever bow or weapon the
    /// player holds now.
    /// </summary>
    private BowView bowView => playerContext.BowView;
    private WeaponView weaponView => playerContext.WeaponView;
    private float duration => statsManager.ShootStats.ShootDurationMultiplier.Value;
    private float staminaCost => statsManager.ShootStats.ShootStaminaCost.Value;
    private bool isAttacking => playerContext.PlayerInputManager.Attack.Value;
    private bool hasPerfect => playerContext.HasPerfectShoot;
    private Vector2 movement => playerContext.PlayerInputManager.Movement.Value;

    public ShootStatePlayer(PlayerStateBehaviour context, IFactory<Vector2, Projectile> arrowPool,
        Func<float> moveSpeedGetter, Func<bool> isCanChangeState, Func<float> getPerfectTimerDuration,
        Func<float> getMaxChargeTimerDuration, Func<float> getPerfectDamageMultiplier,
        string animationName = "Shoot", string runAnimationName = "AimWalking", string idleAnimationName = "AimIdle")
        : base(animationName, context)
    {
        playerContext = context;
        animator = context.Animator;
        rb = context.Rigidbody;
        targetManager = context.TargetManager;
        transform = context.transform;
        statsManager = context.StatsManagerPlayer;
        this.arrowPool = arrowPool;
        this.moveSpeedGetter = moveSpeedGetter;
        this.isCanChangeState = isCanChangeState;
        this.getPerfectTimerDuration = getPerfectTimerDuration;
        this.getMaxChargeTimerDuration = getMaxChargeTimerDuration;
        this.getPerfectDamageMultiplier = getPerfectDamageMultiplier;
        this.runAnimationName = runAnimationName;
        this.idleAnimationName = idleAnimationName;
        Id = animationName;
    }

    public override void Tick()
    {
        var direction = targetManager.Direction.Value;
        if (direction != Vector2.zero)
        {
            // The animator's direction changes only while there is a target direction, so
            // otherwise it keeps the last facing.
            animator.SetFloat("hasTarget", 1);
            animator.SetFloat("moveX", direction.x);
            animator.SetFloat("moveY", direction.y);
            animator.SetFloat("directionY", MyNumber.ToNearestOne(direction.y));
        }

        animator.Play(Animator.StringToHash(movement != Vector2.zero ? runAnimationName : idleAnimationName));

        if (bowView == null) return;

        // The charge grows by frame time scaled by the duration multiplier, e.g. 0.02 s at 1.5
        // adds 0.03.
        bowView.AttackCharge.ChangeAt(Time.deltaTime * duration, false);
        bowView.IsPerfectAvailable.Value = perfectTimer.IsPerfect && bowView.HasPerfect && hasPerfect;

        // The bow's charge visual starts at 65% of the minimum charge divided by the multiplier.
        // MinChargeSeconds 0.5 gives 0.325 at multiplier 1 and 0.1625 at multiplier 2; past that
        // point Charge is called every frame.
        if (bowView.AttackCharge.Value >= bowView.Bow.MinChargeSeconds / duration * .65f)
            bowView.Charge();
    }

    public override void FixedTick()
    {
        rb.AddForce(movement * moveSpeedGetter());
        // The force accumulates each physics step, and the clamp caps the resulting speed at 6
        // units per second.
        rb.velocity = Vector3.ClampMagnitude(rb.velocity, 6f);
    }

    public override void OnEnter()
    {
        if (bowView == null) return;

        perfectTimer.Start(0, bowView.AttackCharge.MaxValue.Value, getPerfectTimerDuration());

        // Arm switching stays blocked for the whole aim and is unblocked in OnExit.
        playerContext.PlayerArms.SwitchIsBlocked = true;
        attackChargeMaxValue = bowView.Bow.MaxChargeSeconds;
        if (bowView.Bow.HasPerfect)
            attackChargeMaxValue += getPerfectTimerDuration();

        if (weaponView != null)
            weaponView.Hide(true);

        bowView.Show();
        bowView.SetActiveLookingDirection(true);
        bowView.SetActiveDirectionalScaling(false);
        playerContext.PlayerArms.Reset();
    }

    public override void OnExit()
    {
        if (bowView == null) return;

        // Without permission, the state exits without firing; the perfect modifier is applied
        // first so that ChargeModifier is already in place when Shoot runs.
        if (isCanChangeState())
        {
            ApplyPerfectModifier();
            Shoot();
        }

        bowView.SetActiveLookingDirection(false);
        bowView.SetActiveDirectionalScaling(true);

        playerContext.PlayerArms.SwitchIsBlocked = false;
        // This cleanup runs whether or not a shot was fired, so the next entry starts from zero
        // charge.
        bowView.AttackCharge.Reset();
        bowView.Release();
        bowView.IsPerfectAvailable.Value = false;
    }

    private void Shoot()
    {
        // Read once, so every projectile of the same shot gets the same answer.
        var isPerfect = IsPerfect;
        var projectiles = bowView.Bow.ShootLogic.Shoot(targetManager, arrowPool, transform.gameObject, statsManager);
        foreach (var projectile in projectiles)
        {
            if (isPerfect)
                OnPerfectShoot.OnNext(projectile);

            onShoot.OnNext(projectile);

            // Checked before the charge is reset below.
            if (bowView.AttackCharge.IsMaxValue)
                OnChargedShoot.OnNext(projectile);
        }

        // Stamina is paid once per shot, however many projectiles ShootLogic returns.
        statsManager.Stamina.ChangeAt(-staminaCost);
        bowView.Release();
        bowView.AttackCharge.Reset();
    }

    private void ApplyPerfectModifier()
    {
        var isPerfect = IsPerfect;
        bowView.IsPerfectAvailable.Value = isPerfect;

        // A non-perfect release leaves ChargeModifier as it was; a perfect one sets it to the max
        // charge duration times the perfect multiplier, e.g. 2 × 1.5 = 3.
        if (isPerfect)
            bowView.ChargeModifier.Value = getMaxChargeTimerDuration() * getPerfectDamageMultiplier();
    }
}
