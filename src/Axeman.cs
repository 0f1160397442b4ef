/*
 * Builds and drives a player character's state machine: it creates idle, movement, dash, melee
 * prepare/attack/return, throw, ultimate throw, damage and death states, then joins them with
 * transitions. Each transition tests a predicate that reads live input, stamina, the weapon and
 * bow views and the ultimate manager. The factories and stats injected through Init are passed
 * into state constructors in ConfigureStates, so injection has to happen before states are
 * configured. Reactive subscriptions forward throws to OnShoot, enter death shortly after OnDied,
 * and stun attackers that touch the player during a parry. While the object exists, Start
 * recomputes the target input direction on a fixed timer.
 */
using System;
using Atomic.Elements;
using FMODUnity;
using Models;
using Projectiles.AxeProjectile;
using States.Player;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using Zenject;
using ScrObj.PlayerEquipments.DamagingEquipments;
using States;

/// <summary>
/// A player actor built around a melee weapon (WeaponView) and a throwing or bow slot (BowView);
/// most predicates here check for null views before using them.
/// </summary>
public class Axeman : PlayerStateBehaviour
{
    /// <summary>
    /// Every state property is assigned only in ConfigureStates and stays null until then.
    /// </summary>
    public UltimateThrowStatePlayer UltimateThrowState { get; private set; }
    public AxeThrowState ThrowState { get; private set; }
    public ShootStatePlayer ShootState { get; private set; }
    public IdleStatePlayer IdleState { get; private set; }
    public AimStatePlayer AimState { get; private set; }
    public MovementStatePlayer MovementState { get; private set; }
    public DashStatePlayer DashState { get; private set; }
    public PrepareStatePlayer PrepareState { get; private set; }
    public AttackStatePlayer AttackState { get; private set; }
    public AttackStatePlayer AttackStateFromShield { get; private set; }
    public ReturnStatePlayer ReturnState { get; private set; }
    public DamageState DamageState { get; private set; }
    public DeathStatePlayer DeathState { get; private set; }

    [SerializeField] private ThrowUltimate throwUltimate;
    /// <summary>
    /// Duration handed to DamageState when it is built.
    /// </summary>
    [SerializeField] private float durationDamageState = 0.2f;
    [SerializeField] private Sprite idleSprite;
    /// <summary>
    /// The Walking sound in ReturnState reads this through a lambda, so a change made at runtime
    /// takes effect without rebuilding states.
    /// </summary>
    [SerializeField] private float audioStepReturnState = 0.45f;
    /// <summary>
    /// Force and duration given to DashStatePlayer; force is an int in the inspector.
    /// </summary>
    [SerializeField] private int forceDashState = 25;
    [SerializeField] private float durationDashState = 0.25f;
    [SerializeField] private float audioStepMovementState = 0.45f;

    private AxeProjectile.Factory axeProjectileFactory;
    private ReboundAxeProjectile.Factory reboundAxeProjectile;
    private ScrObj.PlayerStats playerStats;


    /// <summary>
    /// Zenject injection method that stores the two projectile factories and the shared stats asset
    /// for ConfigureStates.
    /// </summary>
    [Inject]
    void Init(AxeProjectile.Factory axeProjectileFactory, ReboundAxeProjectile.Factory reboundAxeProjectile,
        ScrObj.PlayerStats playerStats)
    {
        this.axeProjectileFactory = axeProjectileFactory;
        this.reboundAxeProjectile = reboundAxeProjectile;
        this.playerStats = playerStats;
    }

    protected override void Start()
    {
        base.Start();

        // Polls every 10 ms instead of waiting for input events; AddTo ties the subscription to
        // this component's lifetime, so it is disposed on destroy.
        Observable
            .Interval(TimeSpan.FromSeconds(0.01f))
            .Subscribe(_ => TargetManager.CalculateInputDirection())
            .AddTo(this);
    }

    /// <summary>
    /// Leaving the state machine in Idle with the idle sprite means that when the object is enabled
    /// again it does not resume a mid-action state or frame.
    /// </summary>
    protected override void OnDisable()
    {
        base.OnDisable();

        ChangeState(IdleState);
        SpriteRenderer.sprite = idleSprite;
    }

    public override bool IsCanPerfectShoot()
    {
        return false;
    }

    public override bool IsShootCharged()
    {
        return false;
    }

    /// <summary>
    /// A perfect attack also needs a weapon view whose perfect window is currently open, on top of
    /// the base rules.
    /// </summary>
    public override bool IsCanPerfectAttack()
    {
        return base.IsCanPerfectAttack() && WeaponView != null && WeaponView.IsPerfectAvailable.Value;
    }

    /// <summary>
    /// The attack counts as charged only when the weapon's charge meter sits at its maximum; with
    /// no weapon view it is never charged.
    /// </summary>
    public override bool IsAttackCharged()
    {
        return WeaponView != null && WeaponView.AttackCharge.IsMaxValue;
    }

    public override bool IsCanPerfectBlock()
    {
        return false;
    }

    public override void SetIdle()
    {
        ChangeState(IdleState);
    }

    /// <summary>
    /// Builds every state, sets the defaults, wires the subscriptions and transitions, and finally
    /// enters Idle.
    /// </summary>
    public override void ConfigureStates()
    {
        // Idle supplies zero movement and has no audio clips.
        IdleState = new IdleStatePlayer(this, () => Vector2.zero, Array.Empty<AudioClip>(), "Idle");
        MovementState = new MovementStatePlayer(this, new FmodAudioData("Actors/Players/Walking", transform),
            () => audioStepMovementState, "Walking");

        var effectManager = EffectManager;
        // When the stick is neutral the dash uses the last direction held; for example Movement
        // (0,0) with LastDirection (1,0) dashes right.
        Func<Vector2> dashDirection = () => PlayerInputManager.Movement.Value == Vector2.zero
            ? PlayerInputManager.LastDirection.Value
            : PlayerInputManager.Movement.Value;

        // Passed to DashStatePlayer with dashAction; it is true when the state just left was
        // Prepare, Shoot or Return.
        bool dashCondition() => StateMachine.previousState.Value is PrepareStatePlayer or ShootStatePlayer
            or ReturnStatePlayer;

        // Clears charge and the perfect flag on both the weapon and the bow, so a charge built up
        // before a dash cannot be released after it.
        void dashAction()
        {
            if (WeaponView != null)
            {
                WeaponView.AttackCharge.Reset();
                WeaponView.IsPerfectAvailable.Value = false;
            }

            if (BowView != null)
            {
                BowView.AttackCharge.Reset();
                BowView.IsPerfectAvailable.Value = false;
            }
        }

        var dashEvent = new FmodAudioData("Actors/Players/Dashing", transform);
        DashState = new DashStatePlayer(this, effectManager, dashDirection, dashCondition, dashAction,
            forceDashState, durationDashState, "Dash", null, dashEvent);

        // The speed and stat lambdas are read on each call, so changes to playerStats or Speed
        // apply while the state is active; the predicate stops the shoot if the next state is a
        // dash.
        ShootState = new ShootStatePlayer(this, axeProjectileFactory,
            () => StatsManager.Speed.Value * playerStats.ShootData.shootMoveSpeedModificator,
            () => StateMachine.nextState.Value is not DashStatePlayer,
            () => playerStats.ShootData.perfectTimingDuration,
            () => playerStats.ShootData.maxChargeDamageMultiplier, () => playerStats.ShootData.perfectMultiplier);

        PrepareState = new PrepareStatePlayer(this, null,
            () => playerStats.AttackData.maxChargeDamageMultiplier,
            () => playerStats.AttackData.perfectTimingDuration,
            () => playerStats.AttackData.perfectMultiplier, "Prepare");

        // The attack uses whatever weapon view PrepareState holds at that moment, so Prepare must
        // run before Attack.
        AttackState = new AttackStatePlayer(this, BodyDirectionalTransforms,
            () => StatsManagerPlayer.AttackStaminaCost.Value,
            () => PrepareState.CurrentWeaponView,
            new FmodAudioData("Actors/Players/AttackShort", transform), "Attack");

        // The stamina cost is the normal attack cost times the shield multiplier, for example 10 ×
        // 1.5 = 15.
        AttackStateFromShield = new AttackStatePlayer(this, BodyDirectionalTransforms,
            () => StatsManagerPlayer.AttackStaminaCost.Value *
                  StatsManagerPlayer.AttackFromShieldStaminaMultiplier.Value,
            () => PrepareState.CurrentWeaponView,
            new FmodAudioData("Actors/Players/AttackShort", transform), "Attack2", "Attack");

        // ReturnState reads AttackState.Direction, so it returns along the direction of the most
        // recent attack.
        ReturnState = new ReturnStatePlayer(this, BodyDirectionalTransforms, () => AttackState.Direction,
            new FmodAudioData("Actors/Players/Walking", transform), () => audioStepReturnState,
            () => WeaponView, "Return", "Idle", "Walking");

        DamageState = new DamageState(this, new FmodAudioData("Actors/Players/Hitting", transform), null,
            durationDamageState);
        DeathState = new DeathStatePlayer(this, "Death");
        AimState = new AimStatePlayer(this, () => StatsManager.Speed.Value * playerStats.ShootData.shootMoveSpeedModificator,
            "Aim", "AimWalking", "AimIdle");

        UltimateThrowState = new UltimateThrowStatePlayer(this, reboundAxeProjectile,
            () => playerStats.ShootData.shootStaminaCost, null, "Prepare2", "Attack", "Prepare");

        ThrowState = new AxeThrowState(this, throwUltimate, axeProjectileFactory,
            () => playerStats.ShootData.shootStaminaCost, null, "Throw", "Attack", "Prepare");

        // DamageStateDefault is used below both as a transition source and in predicates that
        // check whether damage is still playing.
        StateDefault = IdleState;
        DamageStateDefault = DamageState;
        IdleStateDefault = IdleState;

        // Entering DeathState waits 100 ms after OnDied.
        Observable
            .Delay(OnDied, TimeSpan.FromMilliseconds(100))
            .Subscribe(_ => { StateMachine.SetState(DeathState); })
            .AddTo(this);

        // Each projectile ThrowState emits is passed on through OnShoot.
        ThrowState.OnThrow
            .Subscribe(arrow => { OnShoot.OnNext(arrow); })
            .AddTo(this);

        // When an attack is interrupted, ReturnState's enter and exit run back to back without the
        // machine switching into it, and then the weapon direction is reset.
        AttackState.OnInterrupted
            .Subscribe(_ =>
            {
                ReturnState.OnEnter();
                ReturnState.OnExit();
                if (WeaponView != null)
                {
                    WeaponView.ResetDirection();
                }
            })
            .AddTo(this);

        // The parameter is the StateManager that touched the player. It is stunned with the
        // player's stun force and duration, two sound events and the DefenceBreaking setting, and
        // a camera shake is pushed.
        Action<StateManager> stunAction = effectManager =>
        {
            effectManager.Stun(transform, StatsManagerPlayer.StunForce.Value, StatsManagerPlayer.StunDuration.Value,
                new[]
                {
                    new FmodAudioData("SFX/ShieldBlock", transform),
                    new FmodAudioData("SFX/ShieldStun", transform)
                },
                playerStats.DefenceBreaking);
            OnCameraShake.OnNext(cameraShakeParams);
        };

        // The pipeline runs on 2D trigger enters. It keeps only those where a perfect block is
        // possible and the current state is exactly ParryStatePlayer (GetType, so subclasses
        // fail), maps each collider to a parent StateManager and drops colliders that have none.
        // The null-conditional chain makes a missing state machine or state count as no match.
        Observable
            .Where(
                gameObject
                    .OnTriggerEnter2DAsObservable()
                    .Where(_ => IsCanPerfectBlock())
                    .Where(_ => StateMachine?.currentState?.Value?.GetType() == typeof(ParryStatePlayer))
                    .Select(x => x.GetComponentInParent<StateManager>()), x => x != null)
            .Subscribe(stunAction)
            .AddTo(this);

        // Each factory returns a fresh delegate, and every predicate reads state only when the
        // machine evaluates it, not when it is created.
        Func<bool> isMoving() => () => PlayerInputManager.Movement.Value != Vector2.zero;
        Func<bool> isNotMoving() => () => PlayerInputManager.Movement.Value == Vector2.zero;
        // Dashing needs the dash button pressed and enough stamina for the dash cost.
        Func<bool> isDashing() =>
            () => PlayerInputManager.Dash.Value && IsChangingStaminaAllowed(DashState.StaminaCost);
        Func<bool> isNotDashing() => () => !DashState.IsPerforming;
        // Preparing a melee attack needs Attack held without Attack2. No attack may be running,
        // there must be stamina for the attack cost, the player must not be aiming, and no axe may
        // be in flight from either throw state.
        Func<bool> isPreparing() => () => WeaponView != null && PlayerInputManager.Attack.Value &&
                                          !PlayerInputManager.Attack2.Value &&
                                          (!AttackState.IsPerforming &&
                                           IsChangingStaminaAllowed(
                                               AttackState.StaminaCost.Invoke()) && !IsAiming() &&
                                           !UltimateThrowState.IsFlying && !ThrowState.IsFlying);
        // These two predicates split the exits from DamageState: if the previous state was
        // Prepare, the player goes back to Prepare, otherwise to Idle once damage has finished.
        Func<bool> isRestorePreparing() =>
            () => !DamageStateDefault.IsPerforming && StateMachine.previousState.Value is PrepareStatePlayer;
        // The attack fires on release: Attack is no longer held, the weapon is active,
        // PrepareState has charged, and no axe is flying.
        Func<bool> isAttacking() => () => WeaponView != null && !PlayerInputManager.Attack.Value
                                                             && WeaponView.isActiveAndEnabled &&
                                                             PrepareState.HasCharged &&
                                                             !UltimateThrowState.IsFlying && !ThrowState.IsFlying;
        Func<bool> isReturningFromAttack() => () => !AttackState.IsPerforming;
        Func<bool> isReturned() => () => !ReturnState.IsPerforming;
        Func<bool> isNotDamaging() =>
            () => !DamageStateDefault.IsPerforming && StateMachine.previousState.Value is not PrepareStatePlayer;
        // The ultimate throw needs both views, the rebound-throw ultimate prepared
        // (IsPreparingThrow), no running attack, stamina, no ultimate axe already flying, and no
        // aiming.
        Func<bool> isPreparingUltimateThrow() =>
            () => WeaponView != null && BowView != null && IsPreparingThrow() && !AttackState.IsPerforming &&
                  IsChangingStaminaAllowed(UltimateThrowState.StaminaCost) && !UltimateThrowState.IsFlying &&
                  !IsAiming();
        Func<bool> isPreparingThrow() =>
            () => BowView != null && PlayerInputManager.Aiming.Value && !AttackState.IsPerforming &&
                  IsChangingStaminaAllowed(ThrowState.StaminaCost) && !ThrowState.IsFlying;
        // UltimateThrowState returns to Idle only while it is still performing, after Attack2 is
        // released with the bow charge full, the ultimate is available, the weapon is active and
        // stamina is enough.
        Func<bool> isUltimateThrowing() => () => BowView != null && !PlayerInputManager.Attack2.Value &&
                                                 BowView.AttackCharge.IsMaxValue &&
                                                 UltimateManager.WeaponUltimate != null &&
                                                 UltimateManager.IsAvailable &&
                                                 WeaponView.isActiveAndEnabled &&
                                                 IsChangingStaminaAllowed(UltimateThrowState.StaminaCost) &&
                                                 !PlayerInputManager.Attack.Value && UltimateThrowState.IsPerforming;
        // ThrowState returns to Idle once Aiming is released with the bow charge full and an
        // ultimate set, and while the ultimate throw is not performing; a missing weapon view does
        // not block it.
        Func<bool> isThrowing() => () => BowView != null && !PlayerInputManager.Aiming.Value &&
                                         BowView.AttackCharge.IsMaxValue &&
                                         UltimateManager.WeaponUltimate != null &&
                                         (WeaponView == null || WeaponView.isActiveAndEnabled) &&
                                         IsChangingStaminaAllowed(UltimateThrowState.StaminaCost) &&
                                         !PlayerInputManager.Attack.Value && !UltimateThrowState.IsPerforming;


        // Movement is entered and left by comparing the input vector with exactly zero.
        AddTransition(IdleState, MovementState, isMoving());

        AddTransition(MovementState, IdleState, isNotMoving());

        AddTransition(IdleState, DashState, isDashing());

        AddTransition(MovementState, DashState, isDashing());

        AddTransition(AttackState, DashState, isDashing());

        AddTransition(AttackStateFromShield, DashState, isDashing());

        AddTransition(DashState, IdleState, isNotDashing());

        //Attack
        AddTransition(IdleState, PrepareState, isPreparing());

        AddTransition(DashState, PrepareState, isPreparing());

        AddTransition(MovementState, PrepareState, isPreparing());

        AddTransition(ReturnState, PrepareState, isPreparing());

        AddTransition(PrepareState, AttackState, isAttacking());

        AddTransition(PrepareState, DashState, isDashing());

        AddTransition(ReturnState, DashState, isDashing());

        AddTransition(ThrowState, DashState, isDashing());

        AddTransition(ReturnState, IdleState, isReturned());

        AddTransition(AttackState, ReturnState, isReturningFromAttack());

        //Throw
        AddTransition(IdleState, ThrowState, isPreparingThrow());

        AddTransition(DamageStateDefault, ThrowState, isPreparingThrow());

        AddTransition(DamageStateDefault, PrepareState, isRestorePreparing());

        AddTransition(DamageStateDefault, IdleState, isNotDamaging());

        AddTransition(MovementState, ThrowState, isPreparingThrow());

        AddTransition(IdleState, ThrowState, isPreparingThrow());

        AddTransition(ReturnState, ThrowState, isPreparingThrow());

        AddTransition(ThrowState, IdleState, isThrowing());

        //Ultimate Throw
        AddTransition(IdleState, UltimateThrowState, isPreparingUltimateThrow());

        AddTransition(DashState, UltimateThrowState, isPreparingUltimateThrow());

        AddTransition(MovementState, UltimateThrowState, isPreparingUltimateThrow());

        AddTransition(ReturnState, UltimateThrowState, isPreparingUltimateThrow());

        AddTransition(UltimateThrowState, IdleState, isUltimateThrowing());

        // Once every transition is registered, the machine starts in Idle.
        StateMachine.SetState(IdleState);
    }

    public override bool IsAiming()
    {
        // On top of the base rules, aiming requires an active bow in the inventory, no damage
        // state in progress and no ultimate axe in flight.
        return base.IsAiming() && BowView != null && Inventory.IsActive(BowView.Equipment) && !DamageStateDefault.IsPerforming
               && !UltimateThrowState.IsFlying;
    }

    public override bool IsAimingAxe()
    {
        // Axe aiming is allowed only with an active weapon and ThrowUltimate as the ultimate, and
        // not while taking damage.
        return base.IsAimingAxe() && WeaponView != null && Inventory.IsActive(WeaponView.Equipment) &&
               UltimateManager.WeaponUltimate is ThrowUltimate && !DamageStateDefault.IsPerforming;
    }

    public override bool IsAimingBowUltimate()
    {
        // The or patterns bind tighter than &&, so any of the four bow ultimates matches before
        // the damage check is applied.
        return base.IsAimingBowUltimate() && BowView != null && Inventory.IsActive(BowView.Equipment) && UltimateManager.WeaponUltimate is AutoBowUltimate or PowerShotUltimate or ShotgunBowUltimate or QueueBowUltimate
            && !DamageStateDefault.IsPerforming;
    }

    public override bool IsChangingHealthAllowed(float value)
    {
        return base.IsChangingHealthAllowed(value);
    }

    public override bool IsPreparingThrow()
    {
        // True while Attack2 is held with a weapon and an available ReboundThrowUltimate;
        // isPreparingUltimateThrow builds on it.
        return WeaponView != null && PlayerInputManager.Attack2.Value &&
               UltimateManager.WeaponUltimate is ReboundThrowUltimate && UltimateManager.IsAvailable;
    }

    public override bool IsPreparingAutoBow()
    {
        // Each IsPreparing check below follows one pattern: the matching view, Attack2 held, and
        // an available ultimate of one specific type.
        return BowView != null && PlayerInputManager.Attack2.Value &&
               UltimateManager.WeaponUltimate != null && UltimateManager.WeaponUltimate is AutoBowUltimate && UltimateManager.IsAvailable;
    }

    public override bool IsPreparingHummerUltimate()
    {
        return WeaponView != null && PlayerInputManager.Attack2.Value &&
               UltimateManager.WeaponUltimate != null && UltimateManager.WeaponUltimate is HummerUltimate && UltimateManager.IsAvailable;
    }

    public override bool IsPreparingPowerShot()
    {
        return BowView != null && PlayerInputManager.Attack2.Value &&
               UltimateManager.WeaponUltimate != null && UltimateManager.WeaponUltimate is PowerShotUltimate && UltimateManager.IsAvailable;
    }

    public override bool IsPreparingQueueUltimate()
    {
        return BowView != null && PlayerInputManager.Attack2.Value &&
               UltimateManager.WeaponUltimate != null && UltimateManager.WeaponUltimate is QueueBowUltimate && UltimateManager.IsAvailable;
    }

    public override bool IsPreparingShotgunBow()
    {
        return BowView != null && PlayerInputManager.Attack2.Value &&
               UltimateManager.WeaponUltimate != null && UltimateManager.WeaponUltimate is ShotgunBowUltimate && UltimateManager.IsAvailable;
    }

    public override DamageResponseData DealDamage(DamageData damageData)
    {
        // Before the base damage logic runs, every incoming hit pushes a camera shake with fixed
        // parameters.
        OnCameraShake.OnNext(new ValueTuple<float, float>(2f, 0.2f));
        return base.DealDamage(damageData);
    }
}
