/*
 * Sets up a playable character as a state machine driven by live input, stats and equipment.
 * Method injection supplies the projectile factory, pools and stats that ConfigureStates then
 * passes into fourteen state objects, mostly as lambdas so they read current values each time they
 * are called. ConfigureStates also forwards shooting events, schedules the death state, wires
 * parry stuns and registers guarded transitions before entering Idle. Start polls aim direction on
 * a fixed interval. DealDamage changes incoming hits only while the shield state is current and
 * the hit is blockable.
 */
using System;
using DG.Tweening;
using Models;
using Projectiles;
using ScrObj;
using States;
using States.Player;
using UnityEngine;
using UniRx;
using UniRx.Triggers;
using Zenject;
using ScrObj.PlayerEquipments.DamagingEquipments;

public class Recruit : PlayerStateBehaviour
{
    /// <summary>
    /// Passed once to DamageState as its duration, so inspector edits after ConfigureStates has run
    /// do not reach that state.
    /// </summary>
    [SerializeField] private float durationDamageState = 0.2f;
    /// <summary>
    /// Read through a lambda by ReturnState, so a runtime edit takes effect, unlike the
    /// plain-valued duration and force fields.
    /// </summary>
    [SerializeField] private float audioStepReturnState = 0.45f;
    [SerializeField] private float durationParryState = 0.4f;
    /// <summary>
    /// Passed as the dash force together with durationDashState when DashState is built.
    /// </summary>
    [SerializeField] private int forceDashState = 25;
    [SerializeField] private float durationDashState = 0.25f;
    [SerializeField] private float audioStepMovementState = 0.45f;

    /// <summary>
    /// Restored in OnDisable so the character shows this sprite while it is disabled and when it is
    /// next enabled.
    /// </summary>
    [SerializeField] private Sprite idleSprite;

    /// <summary>
    /// These four dependencies are read by ConfigureStates, so Init must have run before
    /// ConfigureStates builds the states.
    /// </summary>
    private Projectile.Factory arrowFactory;
    private AutoBowArrow.Pool autoBowArrowPool;
    private SplashRadius.Pool splashPool;
    private PlayerStats playerStats;

    /// <summary>
    /// Gate for attacking out of the shield. The shield-attack condition clears it when it passes,
    /// and a release of AltAttack sets it back to true, so holding the button gives at most one
    /// shield attack.
    /// </summary>
    private bool isAttackFromShieldAvailable = true;

    /// <summary>
    /// All state properties stay null until ConfigureStates assigns them. The perfect-flag checks
    /// and DealDamage dereference ShootState and ShieldState, so they depend on ConfigureStates
    /// having run.
    /// </summary>
    public ShootStatePlayer ShootState { get; private set; }
    public ShieldStatePlayer ShieldState { get; private set; }
    public IdleStatePlayer IdleState { get; private set; }
    public AimStatePlayer AimState { get; private set; }
    public MovementStatePlayer MovementState { get; private set; }
    public DashStatePlayer DashState { get; private set; }
    public ParryStatePlayer ParryState { get; private set; }
    public PrepareStatePlayer PrepareState { get; private set; }
    public AttackStatePlayer AttackState { get; private set; }
    /// <summary>
    /// A second AttackStatePlayer instance with its own stamina cost, sound and animation names. It
    /// is only entered from ShieldState.
    /// </summary>
    public AttackStatePlayer AttackStateFromShield { get; private set; }
    public ReturnStatePlayer ReturnState { get; private set; }
    public DamageState DamageState { get; private set; }
    public DeathStatePlayer DeathState { get; private set; }
    public AutoBowStatePlayer AutoBowState { get; private set; }

    /// <summary>
    /// Called by Zenject method injection; it only stores the arguments.
    /// </summary>
    [Inject]
    private void Init(Projectile.Factory arrowFactory, AutoBowArrow.Pool autoBowArrowPool, SplashRadius.Pool splashPool,
        PlayerStats playerStats)
    {
        this.arrowFactory = arrowFactory;
        this.autoBowArrowPool = autoBowArrowPool;
        this.splashPool = splashPool;
        this.playerStats = playerStats;
    }

    protected override void Start()
    {
        base.Start();
        // Recomputes the input direction every 10 ms, about 100 times a second, independent of the
        // state machine. AddTo(this) ties the subscription's lifetime to this component.
        Observable.Interval(TimeSpan.FromSeconds(0.01f))
            .Subscribe(_ =>
            {
                TargetManager.CalculateInputDirection();
            })
            .AddTo(this);
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        // Forces Idle on disable so the character does not resume a half-finished state when it is
        // re-enabled.
        ChangeState(IdleState);
        SpriteRenderer.sprite = idleSprite;
    }

    #region Perfect Flags

    /// <summary>
    /// Every term must hold. The BowView null check comes before the member access, so a missing
    /// bow yields false rather than an exception.
    /// </summary>
    public override bool IsCanPerfectShoot() => base.IsCanPerfectShoot()
                                                && BowView != null
                                                && ShootState.PerfectTimer.IsPerfect
                                                && BowView.HasPerfect;

    public override bool IsShootCharged() => BowView != null && BowView.AttackCharge.IsMaxValue;

    /// <summary>
    /// Needs base rules, an equipped weapon view and its perfect-window flag currently true.
    /// </summary>
    public override bool IsCanPerfectAttack() => base.IsCanPerfectAttack()
                                                 && WeaponView != null
                                                 && WeaponView.IsPerfectAvailable.Value;

    public override bool IsAttackCharged() => WeaponView != null && WeaponView.AttackCharge.IsMaxValue;

    #endregion

    /// <summary>
    /// A perfect block also requires the shield state to allow a stun. This check gates both the
    /// parry trigger stun and the shield stun in DealDamage.
    /// </summary>
    public override bool IsCanPerfectBlock() => base.IsCanPerfectBlock() && ShieldState.IsCanStun();

    public override void SetIdle() => ChangeState(IdleState);

    /// <summary>
    /// Builds every state, forwards events, wires reactive handlers, registers transitions and
    /// finally enters Idle. The states read injected fields, so injection has to happen first.
    /// </summary>
    public override void ConfigureStates()
    {
        // Idle has no movement, no sounds and the "Idle" animation name.
        IdleState = new IdleStatePlayer(
            this,
            () => Vector2.zero,
            new AudioClip[0],
            "Idle"
        );

        MovementState = new MovementStatePlayer(
            this,
            new FmodAudioData("Actors/Players/Walking", transform),
            () => audioStepMovementState,
            "Walking"
        );

        // The direction lambda falls back to the last input direction when movement is zero. With
        // no input and a last direction of (1,0), the dash goes right. The next lambda is true
        // when the previous state was Prepare, Shoot or Return. The third clears charge and
        // perfect flags on whichever weapon views exist.
        DashState = new DashStatePlayer(
            this,
            EffectManager,
            () => PlayerInputManager.Movement.Value == Vector2.zero
                ? PlayerInputManager.LastDirection.Value
                : PlayerInputManager.Movement.Value,
            () => StateMachine.previousState.Value is PrepareStatePlayer
                  || StateMachine.previousState.Value is ShootStatePlayer
                  || StateMachine.previousState.Value is ReturnStatePlayer,
            () =>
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
            },
            forceDashState,
            durationDashState,
            "Dash",
            null,
            new FmodAudioData("Actors/Players/Dashing", transform));

        ParryState = new ParryStatePlayer(
            this,
            new FmodAudioData("Actors/Players/Knight/ParryState", transform),
            () => Vector2.zero,
            durationParryState,
            "Parry");

        // The multiplier and timing values are read from playerStats on each call, so changed
        // attack data applies without rebuilding the state.
        PrepareState = new PrepareStatePlayer(
            this,
            null,
            () => playerStats.AttackData.maxChargeDamageMultiplier,
            () => playerStats.AttackData.perfectTimingDuration,
            () => playerStats.AttackData.perfectMultiplier,
            "Prepare");

        // The weapon view is taken from PrepareState at call time, so the attack uses whatever
        // weapon the preparation charged.
        AttackState = new AttackStatePlayer(
            this,
            BodyDirectionalTransforms,
            () => StatsManagerPlayer.AttackStaminaCost.Value,
            () => PrepareState.CurrentWeaponView,
            new FmodAudioData("Actors/Players/AttackShort", transform),
            "Attack");

        // The cost is the normal attack cost times a multiplier. For example, a cost of 10 with a
        // multiplier of 1.5 needs 15 stamina.
        AttackStateFromShield = new AttackStatePlayer(
            this,
            BodyDirectionalTransforms,
            () => StatsManagerPlayer.AttackStaminaCost.Value * StatsManagerPlayer.AttackFromShieldStaminaMultiplier.Value,
            () => PrepareState.CurrentWeaponView,
            new FmodAudioData("Actors/Players/AttackLong", transform),
            "Attack2",
            "Attack");

        // The return direction always comes from AttackState, including when returning from
        // AttackStateFromShield.
        ReturnState = new ReturnStatePlayer(
            this,
            BodyDirectionalTransforms,
            () => AttackState.Direction,
            new FmodAudioData("Actors/Players/Walking", transform),
            () => audioStepReturnState,
            () => WeaponView,
            "Return",
            "Idle",
            "Walking");

        DamageState = new DamageState(
            this,
            new FmodAudioData("Actors/Players/Hitting", transform),
            null,
            durationDamageState,
            "Damage");


        DeathState = new DeathStatePlayer(this, "Death");

        // Move speed while shooting is Speed times the shoot modifier; 5 × 0.5 gives 2.5. The
        // continuation lambda stays true only while aiming is held and the pending next state is
        // not a dash.
        ShootState = new ShootStatePlayer(
            this,
            arrowFactory,
            () => StatsManager.Speed.Value * playerStats.ShootData.shootMoveSpeedModificator,
            () => StateMachine.nextState.Value as DashStatePlayer == null
                  && PlayerInputManager.Aiming.Value,
            () => playerStats.ShootData.perfectTimingDuration,
            () => playerStats.ShootData.maxChargeDamageMultiplier,
            () => playerStats.ShootData.perfectMultiplier,
            "Shoot",
            "AimWalking",
            "AimIdle");

        AimState = new AimStatePlayer(
            this,
            () => StatsManager.Speed.Value * playerStats.ShootData.shootMoveSpeedModificator,
            "Aim",
            "AimWalking",
            "AimIdle");

        // Shares the shooting speed modifier. Its condition lambda is constantly true.
        ShieldState = new ShieldStatePlayer(
            this,
            () => StatsManager.Speed.Value * playerStats.ShootData.shootMoveSpeedModificator,
            () => true,
            "Shield",
            "ShieldWalking",
            "ShieldIdle");

        AutoBowState = new AutoBowStatePlayer(
            this,
            autoBowArrowPool,
            splashPool,
            () => StatsManager.Speed.Value * playerStats.ShootData.shootMoveSpeedModificator,
            "AutoBowShoot",
            "AimWalking",
            "AimIdle");

        // Registers Idle as both the general and the idle default, and DamageState as the state
        // used for taking hits.
        StateDefault = IdleState;
        DamageStateDefault = DamageState;
        IdleStateDefault = IdleState;

        // Re-emits ShootState's arrow events through this object's own subjects, so listeners need
        // not reach into the state.
        ShootState.OnPerfectShoot
            .Subscribe(arrow => OnPerfectShoot.OnNext(arrow))
            .AddTo(this);

        ShootState.OnChargedShoot
            .Subscribe(arrow => OnChargedShoot.OnNext(arrow))
            .AddTo(this);

        ShootState.OnShoot
            .Subscribe(arrow => OnShoot.OnNext(arrow))
            .AddTo(this);

        // Death is entered 100 ms after OnDied fires, not immediately.
        OnDied
            .Delay(TimeSpan.FromMilliseconds(100))
            .Subscribe(_ => StateMachine.SetState(DeathState))
            .AddTo(this);

        // An interrupted attack calls ReturnState's enter and exit straight away to run its setup
        // and cleanup without staying in that state. The weapon's direction is then reset.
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

        // Skip(1) drops the first emitted value. After that, each release (false) is mapped to
        // true and re-arms the shield attack.
        PlayerInputManager.AltAttack
            .Skip(1)
            .Where(x => x == false)
            .SelectTo(true)
            .Subscribe(x => isAttackFromShieldAvailable = x)
            .AddTo(this);

        // During a parry with a perfect block available, any trigger collider whose parents hold a
        // StateManager gets stunned. That StateManager is what the lambda calls effectManager.
        // Colliders without one are filtered out before Subscribe.
        gameObject.OnTriggerEnter2DAsObservable()
            .Where(_ => IsCanPerfectBlock())
            .Where(_ => StateMachine?.currentState?.Value?.GetType() == typeof(ParryStatePlayer))
            .Select(x => x.GetComponentInParent<StateManager>())
            .Where(x => x != null)
            .Subscribe(effectManager =>
            {
                effectManager.Stun(
                    transform,
                    StatsManagerPlayer.StunForce.Value,
                    StatsManagerPlayer.StunDuration.Value,
                    new[]
                    {
                        new FmodAudioData("SFX/ShieldBlock", transform),
                        new FmodAudioData("SFX/ShieldStun", transform),
                    },
                    playerStats.DefenceBreaking);

                // Shakes the camera with the stored cameraShakeParams pair, unlike the fixed (2,
                // 0.2) used for shield blocks.
                OnCameraShake.OnNext(new ValueTuple<float, float>(cameraShakeParams.Item1, cameraShakeParams.Item2));
            })
            .AddTo(this);

        #region Conditions

        // Each local function returns a new closure, so every AddTransition call receives its own
        // delegate that reads live input and state. Moving requires non-zero movement and no
        // aiming.
        Func<bool> isMoving() => () => PlayerInputManager.Movement.Value != Vector2.zero &&
                                       PlayerInputManager.Aiming.Value == false;

        Func<bool> isNotMoving() => () => PlayerInputManager.Movement.Value == Vector2.zero;

        // A dash needs the dash input and enough stamina for DashState's cost.
        Func<bool> isDashing() => () => PlayerInputManager.Dash.Value
                                        && IsChangingStaminaAllowed(DashState.StaminaCost);

        Func<bool> isNotDashing() => () => !DashState.IsPerforming;

        // Preparing needs a weapon, primary attack held with Attack2 released, no attack in
        // progress and stamina for the normal attack cost.
        Func<bool> isPreparing() => () => WeaponView != null
                                           && PlayerInputManager.Attack.Value
                                           && PlayerInputManager.Attack2.Value == false
                                           && !AttackState.IsPerforming
                                           && IsChangingStaminaAllowed(AttackState.StaminaCost());

        // Evaluating this condition has a side effect. When it passes, it clears
        // isAttackFromShieldAvailable, so later checks fail until AltAttack is released.
        Func<bool> isAttackingFromShield() => () =>
        {
            var isAttack = WeaponView != null
                           && PlayerInputManager.AltAttack.Value
                           && PlayerInputManager.Attack2.Value == false
                           && isAttackFromShieldAvailable
                           && !AttackState.IsPerforming
                           && IsChangingStaminaAllowed(AttackStateFromShield.StaminaCost())
                           && IsAiming() == false;

            if (isAttack)
            {
                isAttackFromShieldAvailable = false;
            }

            return isAttack;
        };

        // Returns to Prepare after a hit if Prepare came before it. isNotDamaging excludes that
        // same case, so both exits cannot be true at once.
        Func<bool> isRestorePreparing() => () => DamageStateDefault.IsPerforming == false
                                                 && StateMachine.previousState.Value is PrepareStatePlayer;

        // The attack fires when the attack button is released, the weapon is active and
        // PrepareState reports a charge.
        Func<bool> isAttacking() => () => WeaponView != null
                                          && PlayerInputManager.Attack.Value == false
                                          && WeaponView.isActiveAndEnabled
                                          && PrepareState.HasCharged;

        // Both attack states hand over to ReturnState once they stop performing.
        Func<bool> isReturningFromAttack() => () => AttackState.IsPerforming == false;

        Func<bool> isReturningFromAttackFromShield() => () => AttackStateFromShield.IsPerforming == false;

        Func<bool> isReturned() => () => ReturnState.IsPerforming == false;

        Func<bool> isParrying() => () => PlayerInputManager.ParryPerformed.Value;

        Func<bool> isNotParrying() => () => ParryState.IsPerforming == false;

        Func<bool> isNotDamaging() => () => DamageStateDefault.IsPerforming == false
                                            && StateMachine.previousState.Value is not PrepareStatePlayer;

        Func<bool> isNotAiming() => () => PlayerInputManager.Aiming.Value == false;

        // Shoot and Aim split on stamina with the same other terms. With enough stamina for a
        // shot, the condition for Shoot holds. Without it, the condition for Aim holds instead.
        Func<bool> isShooting() => () => BowView != null
                                         && PlayerInputManager.Aiming.Value
                                         && IsChangingStaminaAllowed(playerStats.ShootData.shootStaminaCost)
                                         && Inventory.IsActive(BowView.Equipment);

        Func<bool> isAiming() => () => BowView != null
                                       && PlayerInputManager.Aiming.Value
                                       && !IsChangingStaminaAllowed(playerStats.ShootData.shootStaminaCost)
                                       && Inventory.IsActive(BowView.Equipment);

        // Shooting ends when aiming is released, when AltAttack is up while a shot is performing,
        // or once an auto bow reaches maximum charge.
        Func<bool> isNotShooting() => () => PlayerInputManager.Aiming.Value == false
                                            || (PlayerInputManager.AltAttack.Value == false && ShootState.IsPerforming)
                                            || (ShootState.IsMaxCharge && BowView != null && BowView.Bow.IsAuto);

        // Requires aiming input plus an active shield, so it competes with isShooting and isAiming
        // on the same aiming input.
        Func<bool> isAimWithShield() => () => PlayerInputManager.Aiming.Value
                                              && ShieldView != null
                                              && Inventory.IsActive(ShieldView.Equipment);

        // The auto-bow ultimate may start only when no attack is performing, no artifact action is
        // in progress and stamina covers its cost.
        Func<bool> isPreparingAutoBowShoot() => () => IsPreparingAutoBow()
                                                      && AttackState.IsPerforming == false
                                                      && ArtifactManager.ActionableInProgress.Value == false
                                                      && IsChangingStaminaAllowed(AutoBowState.StaminaCost);

        Func<bool> isAutoBowShootPerformed() => () => AutoBowState.IsPerforming == false;

        #endregion

        // Transitions are registered as (from, to, condition). Most states reach Idle again
        // through a matching "not" condition.
        AddTransition(IdleState, MovementState, isMoving());
        AddTransition(MovementState, IdleState, isNotMoving());

        AddTransition(IdleState, DashState, isDashing());
        AddTransition(MovementState, DashState, isDashing());
        AddTransition(AttackState, DashState, isDashing());
        AddTransition(AttackStateFromShield, DashState, isDashing());
        AddTransition(DashState, IdleState, isNotDashing());

        AddTransition(MovementState, ShieldState, isAimWithShield());
        AddTransition(IdleState, ShieldState, isAimWithShield());
        AddTransition(ReturnState, ShieldState, isAimWithShield());
        AddTransition(ShieldState, IdleState, isNotAiming());
        AddTransition(ShieldState, AttackStateFromShield, isAttackingFromShield());

        AddTransition(IdleState, PrepareState, isPreparing());
        AddTransition(DashState, PrepareState, isPreparing());
        AddTransition(MovementState, PrepareState, isPreparing());
        AddTransition(ParryState, PrepareState, isPreparing());
        AddTransition(ReturnState, PrepareState, isPreparing());

        AddTransition(PrepareState, AttackState, isAttacking());

        AddTransition(PrepareState, DashState, isDashing());
        AddTransition(ReturnState, DashState, isDashing());
        AddTransition(ShootState, DashState, isDashing());

        AddTransition(ReturnState, IdleState, isReturned());

        AddTransition(AttackStateFromShield, ReturnState, isReturningFromAttackFromShield());
        AddTransition(AttackState, ReturnState, isReturningFromAttack());

        AddTransition(IdleState, ParryState, isParrying());
        AddTransition(MovementState, ParryState, isParrying());
        AddTransition(DashState, ParryState, isParrying());
        AddTransition(ParryState, IdleState, isNotParrying());

        // From DamageState the character can go straight to shooting, back to preparing, to the
        // shield, or otherwise to Idle.
        AddTransition(DamageStateDefault, ShootState, isShooting());
        AddTransition(DamageStateDefault, PrepareState, isRestorePreparing());
        AddTransition(DamageStateDefault, ShieldState, isAimWithShield());
        AddTransition(DamageStateDefault, IdleState, isNotDamaging());

        AddTransition(MovementState, ShootState, isShooting());
        AddTransition(IdleState, ShootState, isShooting());
        AddTransition(ReturnState, ShootState, isShooting());
        AddTransition(ShootState, IdleState, isNotShooting());

        AddTransition(MovementState, AimState, isAiming());
        AddTransition(IdleState, AimState, isAiming());
        AddTransition(ReturnState, AimState, isAiming());
        AddTransition(AimState, IdleState, isNotAiming());

        // The auto-bow ultimate can start from most non-attack states and always returns to Idle
        // when done.
        AddTransition(ShootState, AutoBowState, isPreparingAutoBowShoot());
        AddTransition(ShieldState, AutoBowState, isPreparingAutoBowShoot());
        AddTransition(IdleState, AutoBowState, isPreparingAutoBowShoot());
        AddTransition(DashState, AutoBowState, isPreparingAutoBowShoot());
        AddTransition(MovementState, AutoBowState, isPreparingAutoBowShoot());
        AddTransition(ParryState, AutoBowState, isPreparingAutoBowShoot());
        AddTransition(ReturnState, AutoBowState, isPreparingAutoBowShoot());
        AddTransition(AutoBowState, IdleState, isAutoBowShootPerformed());

        // Enters Idle only after all transitions exist.
        StateMachine.SetState(IdleState);
    }

    public override bool IsAiming()
    {
        // Aiming a bow ultimate counts as aiming, which blocks isAttackingFromShield.
        return base.IsAiming() || IsAimingBowUltimate();
    }

    public override bool IsAimingAxe()
    {
        // Axe aiming is allowed only with a throw-type ultimate, an active weapon, and while
        // DamageState is not performing.
        return base.IsAimingAxe()
               && WeaponView != null
               && Inventory.IsActive(WeaponView.Equipment)
               && UltimateManager.WeaponUltimate is (ThrowUltimate or ReboundThrowUltimate)
               && DamageStateDefault.IsPerforming == false;
    }

    public override bool IsAimingBowUltimate()
    {
        return base.IsAimingBowUltimate()
               && BowView != null
               && Inventory.IsActive(BowView.Equipment)
               && UltimateManager.WeaponUltimate is (
                   AutoBowUltimate or PowerShotUltimate or ShotgunBowUltimate or QueueBowUltimate)
               && DamageStateDefault.IsPerforming == false;
    }

    public override bool IsPreparingThrow()
    {
        // Each IsPreparing check needs Attack2 held, the matching view, the named ultimate type
        // and an available ultimate.
        return WeaponView != null
               && PlayerInputManager.Attack2.Value
               && UltimateManager.WeaponUltimate is (ThrowUltimate or ReboundThrowUltimate)
               && UltimateManager.IsAvailable;
    }

    public override bool IsPreparingAutoBow()
    {
        return BowView != null
               && PlayerInputManager.Attack2.Value
               && UltimateManager.WeaponUltimate != null
               && UltimateManager.WeaponUltimate is AutoBowUltimate
               && UltimateManager.IsAvailable;
    }

    public override bool IsPreparingHummerUltimate()
    {
        return WeaponView != null
               && PlayerInputManager.Attack2.Value
               && UltimateManager.WeaponUltimate != null
               && UltimateManager.WeaponUltimate is HummerUltimate
               && UltimateManager.IsAvailable;
    }

    public override bool IsPreparingPowerShot()
    {
        return BowView != null
               && PlayerInputManager.Attack2.Value
               && UltimateManager.WeaponUltimate != null
               && UltimateManager.WeaponUltimate is PowerShotUltimate
               && UltimateManager.IsAvailable;
    }

    public override bool IsPreparingQueueUltimate()
    {
        return BowView != null
               && PlayerInputManager.Attack2.Value
               && UltimateManager.WeaponUltimate != null
               && UltimateManager.WeaponUltimate is QueueBowUltimate
               && UltimateManager.IsAvailable;
    }

    public override bool IsPreparingShotgunBow()
    {
        return BowView != null
               && PlayerInputManager.Attack2.Value
               && UltimateManager.WeaponUltimate != null
               && UltimateManager.WeaponUltimate is ShotgunBowUltimate
               && UltimateManager.IsAvailable;
    }

    public override DamageResponseData DealDamage(DamageData damageData)
    {
        // Unblockable hits, or any hit taken outside ShieldState, go straight to the base handling
        // unchanged.
        if (CurrentState.Value != ShieldState || damageData.IsBlockable == false)
        {
            return base.DealDamage(damageData);
        }

        // The reduced data replaces the original, and the final base call uses it.
        damageData = ShieldState.TryReduceDamage(damageData);

        // A perfect block stuns the attacker's behaviour manager when the hit has an owner.
        // Otherwise only the block sound plays.
        if (IsCanPerfectBlock() && ShieldState.IsCanStun() && damageData.Owner != null)
        {
            damageData.Owner.GetBehaviorManager()?.Stun(
                transform,
                StatsManagerPlayer.StunForce.Value,
                StatsManagerPlayer.StunDuration.Value,
                new[]
                {
                    new FmodAudioData("SFX/ShieldStun", transform),
                },
                playerStats.DefenceBreaking);
        }
        else
        {
            AudioManagerFmod.Play(new FmodAudioData("SFX/ShieldBlock", transform));
        }
        
        // Every shielded, blockable hit shakes the camera by (2, 0.2), whether or not it stunned.
        OnCameraShake.OnNext(new ValueTuple<float, float>(2f, 0.2f));
        return base.DealDamage(damageData);
    }
}
