/*
 * Drives a player character that can melee, shoot a bow, hold a shield, parry, dash and fire one
 * of several weapon ultimates, all through a state machine inherited from PlayerStateBehaviour.
 * Zenject injects the projectile factories, pools and stats, and ConfigureStates hands them to the
 * state objects it builds, so injection has to be done before the states are configured. Most
 * state arguments are lambdas that read current stats and input whenever the state calls them.
 * ConfigureStates then bridges state events to the base class's streams, registers
 * predicate-guarded transitions and starts in Idle. The overridden query methods gate aiming,
 * ultimates and perfect actions, and DealDamage routes hits through the shield when it is raised.
 */
using DG.Tweening;
using Models;
using Projectiles;
using Projectiles.Arrows;
using Projectiles.AxeProjectile;
using Projectiles.RotatedProjectile;
using ScrObj;
using States.Player;
using System;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using Zenject;
using ScrObj.PlayerEquipments.DamagingEquipments;
using States;

/// <summary>
/// Sealed concrete player class: its states exist only after ConfigureStates runs, so every state
/// property is null before that call.
/// </summary>
public sealed class Wizard : PlayerStateBehaviour
{
    /// <summary>
    /// Each state property is assigned once in ConfigureStates and read by the transition
    /// predicates and query overrides below; the private setters keep other classes from swapping
    /// them out.
    /// </summary>
    public ShootStatePlayer ShootState { get; private set; }
    public ShieldStatePlayer ShieldState { get; private set; }
    public UltimateThrowStatePlayer UltimateThrowState { get; private set; }
    public IdleStatePlayer IdleState { get; private set; }
    public RotateStatePlayer RotateState { get; private set; }
    public AimStatePlayer AimState { get; private set; }
    public MovementStatePlayer MovementState { get; private set; }
    public DashStatePlayer DashState { get; private set; }
    public ParryStatePlayer ParryState { get; private set; }
    public PrepareStatePlayer PrepareState { get; private set; }
    public AttackStatePlayer AttackState { get; private set; }
    /// <summary>
    /// A second AttackStatePlayer instance used for attacks started from the shield, with a higher
    /// stamina cost and different animation names from AttackState.
    /// </summary>
    public AttackStatePlayer AttackStateFromShield { get; private set; }
    public ReturnStatePlayer ReturnState { get; private set; }
    public DamageState DamageState { get; private set; }
    public DeathStatePlayer DeathState { get; private set; }
    public AutoBowStatePlayer AutoBowState { get; private set; }
    public HummerUltimateStatePlayer HummerUltimateState { get; private set; }
    public PowerShotStatePlayer PowerShotState { get; private set; }
    public QueueUltimateStatePlayer QueueUltimateState { get; private set; }
    public ShotgunUltimateStatePlayer ShotgunUltimateState { get; private set; }

    /// <summary>
    /// Sprite restored in OnDisable so a disabled character shows its idle pose rather than
    /// whatever frame was playing.
    /// </summary>
    [SerializeField] private Sprite idleSprite;
    /// <summary>
    /// Length in seconds passed to DamageState; the DamageStateDefault transitions wait for that
    /// state to stop performing.
    /// </summary>
    [SerializeField] private float durationDamageState = .2f;
    /// <summary>
    /// Step interval in seconds for the return walk sound, handed to ReturnState as a lambda so an
    /// Inspector change is seen on the next read.
    /// </summary>
    [SerializeField] private float audioStepReturnState = .45f;
    [SerializeField] private float durationParryState = .4f;
    /// <summary>
    /// Passed to DashStatePlayer together with durationDashState; it is an int, unlike the other
    /// tuning values here.
    /// </summary>
    [SerializeField] private int forceDashState = 25;
    [SerializeField] private float durationDashState = .25f;
    /// <summary>
    /// Step interval in seconds for the walking sound in MovementState, read through a lambda like
    /// audioStepReturnState.
    /// </summary>
    [SerializeField] private float audioStepMovementState = .45f;

    /// <summary>
    /// Shared by ShootState, QueueUltimateState and ShotgunUltimateState, so all three spawn their
    /// arrows from the same factory.
    /// </summary>
    private Projectile.Factory arrowFactory;
    private AutoBowArrow.Pool autoBowArrowPool;
    private SplashRadius.Pool splashPool;
    private HummerSplash.Pool hummerSplashPool;
    private PowerShotArrow.Pool powerShotArrowPool;
    private AxeProjectile.Factory axeProjectileFactory;
    private ReboundAxeProjectile.Factory reboundAxeProjectile;
    /// <summary>
    /// Source of attack and shoot tuning (charge multipliers, perfect windows, stamina costs,
    /// shield-attack multiplier, defence breaking) read by the state lambdas.
    /// </summary>
    private PlayerStats playerStats;
    private RotatedProjectile.Factory rotatedProjectileFactory;
    private PowerShootChargingVFX.Pool powerShootChargingVFX;
    /// <summary>
    /// One-shot latch for shield attacks: isAttackingFromShield clears it when it lets an attack
    /// through, and the AltAttack subscription sets it back to true only after the button is
    /// released, so a single held press yields one attack.
    /// </summary>
    private bool isAttackFromShieldAvailable = true;

    /// <summary>
    /// Zenject method injection; it only stores the dependencies, because the states that use them
    /// are built later in ConfigureStates.
    /// </summary>
    [Inject]
    private void Init(
        Projectile.Factory arrowFactory,
        AutoBowArrow.Pool autoBowArrowPool,
        PowerShotArrow.Pool powerShotArrowPool,
        SplashRadius.Pool splashPool,
        HummerSplash.Pool hummerSplashPool,
        AxeProjectile.Factory axeProjectileFactory,
        ReboundAxeProjectile.Factory reboundAxeProjectile,
        RotatedProjectile.Factory rotatedProjectileFactory,
        PlayerStats playerStats,
        PowerShootChargingVFX.Pool  powerShootChargingVFX)
    {
        this.arrowFactory = arrowFactory;
        this.autoBowArrowPool = autoBowArrowPool;
        this.powerShotArrowPool = powerShotArrowPool;
        this.splashPool = splashPool;
        this.hummerSplashPool = hummerSplashPool;
        this.axeProjectileFactory = axeProjectileFactory;
        this.reboundAxeProjectile = reboundAxeProjectile;
        this.rotatedProjectileFactory = rotatedProjectileFactory;
        this.playerStats = playerStats;
        this.powerShootChargingVFX = powerShootChargingVFX;
    }

    protected override void Start()
    {
        // The base Start runs first, so whatever setup it does is done before the polling below
        // begins.
        base.Start();

        // Recomputes the input direction every 10 ms for as long as the object lives; AddTo(this)
        // ties the subscription to this component so it is disposed when the GameObject is
        // destroyed.
        Observable
          .Interval(TimeSpan.FromSeconds(.01f))
          .Subscribe(_ => { TargetManager.CalculateInputDirection(); })
          .AddTo(this);
    }

    protected override void OnDisable()
    {
        // Base cleanup runs before the state change so the character is forced back to Idle after
        // the base class has handled the disable.
        base.OnDisable();

        // Forcing Idle leaves no attack, dash or ultimate state running while disabled, and
        // re-enabling resumes from a neutral state.
        ChangeState(IdleState);

        SpriteRenderer.sprite = idleSprite;
    }

    public override bool IsCanPerfectShoot()
    {
        // All four checks must pass: the base rule, an equipped bow, the shoot state's perfect
        // timer currently in its window, and a bow that supports perfect shots.
        return base.IsCanPerfectShoot()
            && BowView != null
            && ShootState.PerfectTimer.IsPerfect
            && BowView.HasPerfect;
    }

    public override bool IsShootCharged()
    {
        // Without a bow the shot is never treated as charged; otherwise it is charged only when
        // the bow's charge has reached its maximum.
        return BowView != null ? BowView.AttackCharge.IsMaxValue : false;
    }

    public override bool IsCanPerfectAttack()
    {
        // A perfect melee attack also needs a weapon whose IsPerfectAvailable flag is set; the
        // dash exit hook clears that flag.
        return base.IsCanPerfectAttack()
            && WeaponView != null
            && WeaponView.IsPerfectAvailable.Value;
    }

    public override bool IsAttackCharged()
    {
        // Mirrors IsShootCharged for the melee weapon: false when no weapon is equipped.
        return WeaponView != null ? WeaponView.AttackCharge.IsMaxValue : false;
    }

    public override bool IsCanPerfectBlock()
    {
        // Adds the shield state's own stun check to the base rule; DealDamage and the parry
        // trigger both rely on this combined result.
        return base.IsCanPerfectBlock() && ShieldState.IsCanStun();
    }

    public override void SetIdle()
    {
        ChangeState(IdleState);
    }

    /// <summary>
    /// Builds every state, links state events to the base streams, defines the transition
    /// predicates, registers the transitions and finally enters Idle; the states must exist before
    /// the predicates are evaluated, because those lambdas read other states' flags.
    /// </summary>
    public override void ConfigureStates()
    {
        // Idle has no movement, so its direction lambda always yields Vector2.zero and it gets an
        // empty clip list.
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

        // The direction lambda falls back to the last input direction when the stick is centred,
        // so a dash from standstill still goes the way the player last faced.
        DashState = new DashStatePlayer(
            this,
            EffectManager,
            () => PlayerInputManager.Movement.Value == Vector2.zero ? PlayerInputManager.LastDirection.Value : PlayerInputManager.Movement.Value,
            () => StateMachine.previousState.Value is PrepareStatePlayer
                || StateMachine.previousState.Value is ShootStatePlayer
                || StateMachine.previousState.Value is ReturnStatePlayer,
            () =>
            {
                // Runs through the dash state's callback: a dash cancels any melee and bow
                // charge-up and clears both perfect flags, so a charge cannot be carried through a
                // dash.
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

        // Parry stands still (zero direction) for durationParryState seconds; the trigger
        // subscription further down stuns enemies that touch the player during this state.
        ParryState = new ParryStatePlayer(
            this,
            new FmodAudioData("Actors/Players/Knight/ParryState", transform),
            () => Vector2.zero,
            durationParryState,
            "Parry",
            null
        );

        // Prepare reads the max-charge multiplier, perfect window and perfect multiplier from
        // AttackData on each call, so stat changes reach a charge already in progress.
        PrepareState = new PrepareStatePlayer(
            this,
            null,
            () => playerStats.AttackData.maxChargeDamageMultiplier,
            () => playerStats.AttackData.perfectTimingDuration,
            () => playerStats.AttackData.perfectMultiplier,
            "Prepare");

        // Both attack states take the weapon view PrepareState picked, so the swing uses the same
        // weapon that was charged.
        AttackState = new AttackStatePlayer(
            this,
            BodyDirectionalTransforms,
            () => StatsManagerPlayer.AttackStaminaCost.Value,
            () => PrepareState.CurrentWeaponView,
            new FmodAudioData("Actors/Players/AttackShort", transform),
            "Attack");

        // Costs the base attack cost times the shield multiplier, both read live; with a cost of
        // 10 and a multiplier of 1.5 each shield attack needs 15 stamina.
        AttackStateFromShield = new AttackStatePlayer(
            this,
            BodyDirectionalTransforms,
            () => StatsManagerPlayer.AttackStaminaCost.Value * StatsManagerPlayer.AttackFromShieldStaminaMultiplier.Value,
            () => PrepareState.CurrentWeaponView,
            new FmodAudioData("Actors/Players/AttackLong", transform),
            "Attack2",
            "Attack");

        // The return walk follows AttackState's direction, so the recovery lines up with the last
        // normal attack.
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

        DeathState = new DeathStatePlayer(
            this,
            "Death");

        // Moves at base speed times the shoot modifier; with speed 5 and a modifier of 0.5 the
        // player walks at 2.5 while shooting. The second lambda keeps the shot going only while
        // aiming is held and the next state is not a dash.
        ShootState = new ShootStatePlayer(
            this,
            arrowFactory,
            () => StatsManager.Speed.Value * playerStats.ShootData.shootMoveSpeedModificator,
            () => !(StateMachine.nextState.Value is DashStatePlayer) && PlayerInputManager.Aiming.Value,
            () => playerStats.ShootData.perfectTimingDuration,
            () => playerStats.ShootData.maxChargeDamageMultiplier,
            () => playerStats.ShootData.perfectMultiplier,
            "Shoot",
            "AimWalking",
            "AimIdle"
        );

        AimState = new AimStatePlayer(
            this,
            () => StatsManager.Speed.Value * playerStats.ShootData.shootMoveSpeedModificator,
            "Aim",
            "AimWalking",
            "AimIdle"
            );

        // The shield is refused while the thrown axe is flying or a queue or shotgun ultimate has
        // begun shooting, so those ultimates cannot be cut off by raising the shield.
        ShieldState = new ShieldStatePlayer(
          this,
          () => StatsManager.Speed.Value * playerStats.ShootData.shootMoveSpeedModificator,
          () => !UltimateThrowState.IsFlying && !QueueUltimateState.IsStartShooting && !ShotgunUltimateState.IsStartShooting,
          "Shield",
          "ShieldWalking",
          "ShieldIdle",
          false
         );

        // The rebound axe factory and the shoot stamina cost drive this throw; its IsFlying flag
        // blocks the shield, aiming and melee predicates while the axe is out.
        UltimateThrowState = new UltimateThrowStatePlayer(
           this,
           reboundAxeProjectile,
           () => playerStats.ShootData.shootStaminaCost,
           null,
           "Prepare2",
           "Attack",
           "Prepare"
        );

        // The rotate ultimate moves at the same reduced aiming speed as shooting; while it
        // performs, dashing and health changes are refused (see isDashing and
        // IsChangingHealthAllowed).
        RotateState = new RotateStatePlayer(
            this,
            rotatedProjectileFactory,
            () => playerStats.ShootData.shootStaminaCost,
            () => StatsManager.Speed.Value * playerStats.ShootData.shootMoveSpeedModificator,
            "Attack3",
            "AimWalking",
            "AimIdle"
        );

        AutoBowState = new AutoBowStatePlayer(
            this,
            autoBowArrowPool,
            splashPool,
            () => StatsManager.Speed.Value * playerStats.ShootData.shootMoveSpeedModificator,
            "AutoBowShoot",
            "AimWalking",
            "AimIdle"
        );

        // Unlike the other stamina costs, which are lambdas, this cost is multiplied once here
        // from the current attack cost and the shield multiplier and passed as a plain value.
        HummerUltimateState = new HummerUltimateStatePlayer(
            this,
            hummerSplashPool,
            StatsManagerPlayer.AttackStaminaCost.Value * playerStats.AttackFromShieldStaminaMultiplier,
            new AudioClip[] { TryGetAudioClass("Slashing long 1"), TryGetAudioClass("Slashing long 2") },
            "HummerUltimate",
            "Attack"
        );

        // Power shot takes only its pool, animation names and a charge sound; no speed or cost
        // lambda is passed here.
        PowerShotState = new PowerShotStatePlayer(
            this,
            powerShotArrowPool,
            "PowerShot",
            "AimWalking",
            "AimIdle",
            new FmodAudioData("Actors/Players/Classes/Miner/ShootCharge", transform));

        // Queue and shotgun ultimates both expose IsStartShooting, which the shield, melee and
        // aiming checks read to stay out of their way.
        QueueUltimateState = new QueueUltimateStatePlayer(
            this,
            arrowFactory,
           () => StatsManager.Speed.Value * playerStats.ShootData.shootMoveSpeedModificator,
            "QueueUltimate",
            "AimWalking",
            "AimIdle");

        AutoBowState = new AutoBowStatePlayer(
            this,
            autoBowArrowPool,
            splashPool,
            () => StatsManager.Speed.Value * playerStats.ShootData.shootMoveSpeedModificator,
            "AutoBowShoot",
            "AimWalking",
            "AimIdle"
);

        ShotgunUltimateState = new ShotgunUltimateStatePlayer(
            this,
            arrowFactory,
           () => StatsManager.Speed.Value * playerStats.ShootData.shootMoveSpeedModificator,
            "ShotgunBowShoot",
            "AimWalking",
            "AimIdle"
            );

        // The base class falls back to these defaults, and DamageStateDefault is what the
        // damage-recovery transitions and several predicates read.
        StateDefault = IdleState;
        DamageStateDefault = DamageState;
        IdleStateDefault = IdleState;

        // Forwards ShootState's perfect and charged shots to the base class's subjects, so
        // listeners on this behaviour see the arrow without knowing about ShootState.
        ShootState
            .OnPerfectShoot
            .Subscribe(arrow => OnPerfectShoot.OnNext(arrow))
            .AddTo(this);

        ShootState
            .OnChargedShoot
            .Subscribe(arrow => OnChargedShoot.OnNext(arrow))
            .AddTo(this);

        // On death input is switched off at once, then DeathState is entered 100 ms later, so no
        // input can start another state during that gap.
        OnDied
            .Do(_ => PlayerInputManager.SetActive(false))
            .Delay(TimeSpan.FromMilliseconds(100))
            .Subscribe(_ => StateMachine.SetState(DeathState))
            .AddTo(this);

        // When an attack is interrupted the return state's enter and exit run back to back,
        // applying its setup and teardown without playing the return, and the weapon direction is
        // reset.
        AttackState
            .OnInterrupted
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

        // Re-arms the shield-attack latch: Skip(1) drops the first value the stream emits, and
        // after that each release of AltAttack (false) is mapped to true and written to the latch.
        PlayerInputManager.AltAttack
         .Skip(1)
         .Where(x => x == false)
         .SelectTo(true)
         .Subscribe(x => isAttackFromShieldAvailable = x).AddTo(this);

        // Stuns an enemy on contact only while perfect blocking is allowed and the current state
        // is exactly ParryStatePlayer (a type equality check, so subclasses do not match);
        // colliders without a StateManager in their parents are ignored.
        this.gameObject.OnTriggerEnter2DAsObservable()
            .Where(_ => IsCanPerfectBlock())
            .Where(_ => StateMachine?.currentState?.Value?.GetType() == typeof(ParryStatePlayer))
            .Select(x => x.GetComponentInParent<StateManager>())
            .Where(x => x != null)
            .Subscribe(effectManager =>
            {
                // Plays both the block and stun sounds, uses the player's stun force and duration
                // and the stats' defence-breaking value, then shakes the camera with the inherited
                // cameraShakeParams.
                effectManager.Stun(
                    transform,
                    StatsManagerPlayer.StunForce.Value,
                    StatsManagerPlayer.StunDuration.Value,
                    new FmodAudioData[]
                    {
                        new FmodAudioData("SFX/ShieldBlock", transform),
                        new FmodAudioData("SFX/ShieldStun", transform)
                    },
                    playerStats.DefenceBreaking
                );
                OnCameraShake.OnNext(new(cameraShakeParams.Item1, cameraShakeParams.Item2));
            })
            .AddTo(this);

        // The local functions below each return a fresh Func<bool>; the transition table calls
        // them once per AddTransition, so every transition holds its own delegate that reads live
        // state.
        Func<bool> isMoving()
        {
            return () => PlayerInputManager.Movement.Value != Vector2.zero;
        }

        Func<bool> isNotMoving()
        {
            return () => PlayerInputManager.Movement.Value == Vector2.zero;
        }

        Func<bool> isDashing()
        {
            return () =>
            {
                // True unless a weapon is equipped, the active ultimate is RotateUltimate and
                // RotateState is performing; this stops a dash from cutting the rotate ultimate
                // short.
                bool isRotatedAction = WeaponView == null ||
                    WeaponView.Weapon == null ||
                    !(UltimateManager.WeaponUltimate is RotateUltimate) ||
                    !RotateState.IsPerforming;

                // A dash also needs the dash input and enough stamina for DashState's cost.
                return PlayerInputManager.Dash.Value && IsChangingStaminaAllowed(DashState.StaminaCost) &&
                    isRotatedAction;
            };
        }

        Func<bool> isNotDashing()
        {
            return () => (!DashState.IsPerforming);
        }

        Func<bool> isPreparing()
        {
            // Starts a melee charge only on primary attack without Attack2, with a weapon, no
            // attack already running, stamina for one attack, no aiming and no active throw, queue
            // or shotgun ultimate.
            return () =>
                PlayerInputManager.Attack.Value
                && !PlayerInputManager.Attack2.Value
                && WeaponView != null
                && !AttackState.IsPerforming
                && IsChangingStaminaAllowed(AttackState.StaminaCost.Invoke())
                && !IsAiming()
                && !UltimateThrowState.IsFlying
                && !QueueUltimateState.IsStartShooting
                && !ShotgunUltimateState.IsStartShooting;
        }

        Func<bool> isAttackingFromShield()
        {
            return () =>
            {
                // Same gates as isPreparing but keyed on AltAttack, using the higher shield-attack
                // cost and requiring the latch to be armed.
                var result = PlayerInputManager.AltAttack.Value
                && !PlayerInputManager.Attack2.Value
                && isAttackFromShieldAvailable
                && WeaponView != null
                && !AttackState.IsPerforming
                && IsChangingStaminaAllowed(AttackStateFromShield.StaminaCost.Invoke())
                && !IsAiming()
                && !UltimateThrowState.IsFlying
                && !QueueUltimateState.IsStartShooting
                && !ShotgunUltimateState.IsStartShooting;

                // The predicate writes state: a true result clears the latch, so evaluating it
                // again before AltAttack is released returns false.
                if (result)
                {
                    isAttackFromShieldAvailable = false;
                }

                return result;
            };
        }

        Func<bool> isRestorePreparing()
        {
            // Paired with isNotDamaging: once the damage state ends, a player who was preparing
            // before the hit goes back to Prepare, otherwise to Idle.
            return () => !DamageStateDefault.IsPerforming
                && StateMachine.previousState.Value is PrepareStatePlayer;
        }

        Func<bool> isAttacking()
        {
            // The attack fires when the attack button is released after PrepareState has a charge,
            // provided the weapon is active, stamina still covers the cost and no throw, queue or
            // shotgun ultimate is active.
            return () =>
                WeaponView != null
                && !PlayerInputManager.Attack.Value
                && IsChangingStaminaAllowed(AttackState.StaminaCost.Invoke())
                && WeaponView.isActiveAndEnabled
                && PrepareState.HasCharged
                && !UltimateThrowState.IsFlying
                && !QueueUltimateState.IsStartShooting
                && !ShotgunUltimateState.IsStartShooting;
        }

        Func<bool> isReturningFromAttack()
        {
            return () => !AttackState.IsPerforming;
        }

        Func<bool> isReturningFromAttackFromShield()
        {
            return () => !AttackStateFromShield.IsPerforming;
        }

        Func<bool> isReturned()
        {
            return () => !ReturnState.IsPerforming;
        }

        Func<bool> isParrying()
        {
            return () => PlayerInputManager.ParryPerformed.Value;
        }

        Func<bool> isNotParrying()
        {
            return () => (!ParryState.IsPerforming);
        }

        Func<bool> isNotDamaging()
        {
            // The previous-state check keeps this exit from competing with isRestorePreparing when
            // the hit interrupted a charge.
            return () => (!DamageStateDefault.IsPerforming
                && !(StateMachine.previousState.Value is PrepareStatePlayer));
        }

        Func<bool> isNotAiming()
        {
            return () => (!PlayerInputManager.Aiming.Value);
        }

        Func<bool> isShooting()
        {
            return () => BowView != null
                && PlayerInputManager.AltAttack.Value
                && IsChangingStaminaAllowed(playerStats.ShootData.shootStaminaCost)
                && Inventory.IsActive(BowView.Equipment);
        }

        Func<bool> isNotShooting()
        {
            // Shooting ends in any of three cases: aiming released; AltAttack released after the
            // shot began; or an auto bow whose charge is at maximum.
            return () => !PlayerInputManager.Aiming.Value
                || (!PlayerInputManager.AltAttack.Value
                    && ShootState.IsPerforming)
                || (ShootState.IsMaxCharge && (BowView != null) && BowView.Bow.IsAuto);
        }

        Func<bool> isAimWithShield()
        {
            // Raising the shield needs the aim input and an equipped shield that the inventory
            // marks active.
            return () => PlayerInputManager.Aiming.Value
                && ShieldView != null
                && Inventory.IsActive(ShieldView.Equipment);
        }

        Func<bool> isPreparingThrow()
        {
            // Enters the throw state when IsPreparingThrow holds, no attack runs, stamina covers
            // the throw and the player is not aiming the bow.
            return () =>
                WeaponView != null
                && IsPreparingThrow()
                && !AttackState.IsPerforming
                && IsChangingStaminaAllowed(UltimateThrowState.StaminaCost)
                && !IsAiming();
        }

        Func<bool> isThrowing()
        {
            // Leaves the throw state for Idle only once Attack2 and Attack are both released, the
            // weapon charge is full, the ultimate is available, stamina covers the throw and the
            // throw state is still performing.
            return () => WeaponView != null
                && !PlayerInputManager.Attack2.Value
                && WeaponView.AttackCharge.IsMaxValue
                && UltimateManager.WeaponUltimate != null
                && UltimateManager.IsAvailable
                && WeaponView.isActiveAndEnabled
                && IsChangingStaminaAllowed(UltimateThrowState.StaminaCost)
                && !PlayerInputManager.Attack.Value
                && UltimateThrowState.IsPerforming;
        }

        Func<bool> isRotating()
        {
            // Rotate starts on Attack2 when the equipped ultimate is a RotateUltimate, it is
            // available and stamina covers RotateState's cost.
            return () => WeaponView != null
                && PlayerInputManager.Attack2.Value
                && UltimateManager.WeaponUltimate != null
                && UltimateManager.WeaponUltimate is RotateUltimate
                && UltimateManager.IsAvailable
                && IsChangingStaminaAllowed(RotateState.StaminaCost);
        }

        Func<bool> isPreparingAutoBowShoot()
        {
            return () =>
            IsPreparingAutoBow()
            && !AttackState.IsPerforming
            && IsChangingStaminaAllowed(AutoBowState.StaminaCost);
        }

        Func<bool> isPreparingShotgunBow()
        {
            return () =>
            IsPreparingShotgunBow()
            && !AttackState.IsPerforming
            && IsChangingStaminaAllowed(ShotgunUltimateState.StaminaCost);
        }


        Func<bool> isShotgunBowUltimate()
        {
            // The shotgun ultimate returns to Idle once it has stopped performing and Attack2 is
            // released.
            return () =>
             (!ShotgunUltimateState.IsPerforming)
            && !PlayerInputManager.Attack2.Value;
        }

        Func<bool> isPreparingQueueUltimate()
        {
            // Starts the queue ultimate only when neither an attack nor a previous queue ultimate
            // is still performing, and with the stamina check shown.
            return () =>
            IsPreparingQueueUltimate()
            && !AttackState.IsPerforming && !QueueUltimateState.IsPerforming
            && IsChangingStaminaAllowed(AutoBowState.StaminaCost);
        }

        Func<bool> isAutoBowShootPerformed()
        {
            return () =>
            (!AutoBowState.IsPerforming)
            && !PlayerInputManager.Attack2.Value;
        }

        Func<bool> isPreparingPowerShot()
        {
            return () =>
            IsPreparingPowerShot()
            && !AttackState.IsPerforming
            && IsChangingStaminaAllowed(PowerShotState.StaminaCost);
        }

        Func<bool> isPowerShotPerformed()
        {
            return () =>
            (!PowerShotState.IsPerforming)
            && !PlayerInputManager.Attack2.Value;
        }

        Func<bool> isQueueUltimated()
        {
            return () =>
            (!QueueUltimateState.IsPerforming);
        }

        Func<bool> isPreparingHummerUltimate()
        {
            // The hammer ultimate checks no stamina here; its cost is the value fixed when
            // HummerUltimateState was built.
            return () =>
            IsPreparingHummerUltimate()
            && !AttackState.IsPerforming
            && !IsAiming();
        }

        Func<bool> isHummerUltimatePerformed()
        {
            return () =>
            (!HummerUltimateState.IsPerforming);
        }

        Func<bool> isNotRotating()
        {
            return () => (!RotateState.IsPerforming);
        }

        // Idle
        AddTransition(IdleState, MovementState, isMoving());

        // Movement
        AddTransition(MovementState, IdleState, isNotMoving());

        // Idle, Movement, AttackState, AttackStateFromShield, HummerUltimateState -> Dash
        AddTransition(IdleState, DashState, isDashing());
        AddTransition(MovementState, DashState, isDashing());
        AddTransition(AttackState, DashState, isDashing());
        AddTransition(AttackStateFromShield, DashState, isDashing());
        AddTransition(HummerUltimateState, DashState, isDashing());

        // Dash
        AddTransition(DashState, IdleState, isNotDashing());

        // Movement, Idle, Return -> Shield
        AddTransition(MovementState, ShieldState, isAimWithShield());
        AddTransition(IdleState, ShieldState, isAimWithShield());
        AddTransition(ReturnState, ShieldState, isAimWithShield());

        // Shield -> Idle
        AddTransition(ShieldState, IdleState, isNotAiming());

        // Shield -> AttackStateFromShield
        AddTransition(ShieldState, AttackStateFromShield, isAttackingFromShield());

        // Idle, Dash, Movement, Parry, Return -> Prepare
        AddTransition(IdleState, PrepareState, isPreparing());
        AddTransition(DashState, PrepareState, isPreparing());
        AddTransition(MovementState, PrepareState, isPreparing());
        AddTransition(ParryState, PrepareState, isPreparing());
        AddTransition(ReturnState, PrepareState, isPreparing());

        // Prepare
        AddTransition(PrepareState, AttackState, isAttacking());
        // Dash can cancel a melee charge; the dash exit hook then resets the charge and perfect
        // flags on both weapon views.
        AddTransition(PrepareState, DashState, isDashing());

        // Return
        AddTransition(ReturnState, DashState, isDashing());

        // Aim
        AddTransition(AimState, DashState, isDashing());

        // Shoot
        AddTransition(ShootState, DashState, isDashing());

        // Return -> Idle, AttackState, AttackStateFromShield -> Return
        AddTransition(ReturnState, IdleState, isReturned());
        // Each attack state has its own return predicate, so a shield attack returns when
        // AttackStateFromShield finishes rather than when AttackState does.
        AddTransition(AttackStateFromShield, ReturnState, isReturningFromAttackFromShield());
        AddTransition(AttackState, ReturnState, isReturningFromAttack());

        // ParryState
        AddTransition(IdleState, ParryState, isParrying());
        AddTransition(MovementState, ParryState, isParrying());
        AddTransition(DashState, ParryState, isParrying());
        AddTransition(ParryState, IdleState, isNotParrying());

        // DamageStateDefault
        AddTransition(DamageStateDefault, AimState, IsAiming);
        // Exits from damage: back to aiming, back to a charge, back to the shield, otherwise to
        // Idle once the damage state has finished.
        AddTransition(DamageStateDefault, PrepareState, isRestorePreparing());
        AddTransition(DamageStateDefault, ShieldState, isAimWithShield());
        AddTransition(DamageStateDefault, IdleState, isNotDamaging());

        // Movement -> Aim
        AddTransition(MovementState, AimState, IsAiming);

        // Idle -> Aim
        AddTransition(IdleState, AimState, IsAiming);

        // Return -> Aim
        AddTransition(ReturnState, AimState, IsAiming);

        // Aim -> Idle
        AddTransition(AimState, IdleState, isNotAiming());

        // Aim -> Shoot
        AddTransition(AimState, ShootState, isShooting());

        // Shoot -> Aim
        AddTransition(ShootState, AimState, isNotShooting());

        // Shield, Idle, Dash, Movement, Parry, Return -> UltimateThrowState
        AddTransition(ShieldState, UltimateThrowState, isPreparingThrow());
        AddTransition(IdleState, UltimateThrowState, isPreparingThrow());
        AddTransition(DashState, UltimateThrowState, isPreparingThrow());
        AddTransition(MovementState, UltimateThrowState, isPreparingThrow());
        AddTransition(ParryState, UltimateThrowState, isPreparingThrow());
        AddTransition(ReturnState, UltimateThrowState, isPreparingThrow());

        // UltimateThrowState -> Idle
        AddTransition(UltimateThrowState, IdleState, isThrowing());

        // Shield, Idle, Dash, Movement, Parry, Return -> HummerUltimateState
        AddTransition(ShieldState, HummerUltimateState, isPreparingHummerUltimate());
        AddTransition(IdleState, HummerUltimateState, isPreparingHummerUltimate());
        AddTransition(DashState, HummerUltimateState, isPreparingHummerUltimate());
        AddTransition(MovementState, HummerUltimateState, isPreparingHummerUltimate());
        AddTransition(ParryState, HummerUltimateState, isPreparingHummerUltimate());
        AddTransition(ReturnState, HummerUltimateState, isPreparingHummerUltimate());

        // HummerUltimateState -> Idle
        AddTransition(HummerUltimateState, IdleState, isHummerUltimatePerformed());

        // Aim, Shield, Idle, Dash, Movement, Parry, Return -> PowerShotState
        AddTransition(AimState, PowerShotState, isPreparingPowerShot());
        AddTransition(ShieldState, PowerShotState, isPreparingPowerShot());
        AddTransition(IdleState, PowerShotState, isPreparingPowerShot());
        AddTransition(DashState, PowerShotState, isPreparingPowerShot());
        AddTransition(MovementState, PowerShotState, isPreparingPowerShot());
        AddTransition(ParryState, PowerShotState, isPreparingPowerShot());
        AddTransition(ReturnState, PowerShotState, isPreparingPowerShot());

        // PowerShotState -> Idle
        AddTransition(PowerShotState, IdleState, isPowerShotPerformed());

        // Aim, Shield, Idle, Dash, Movement, Parry, Return -> QueueUltimateState
        AddTransition(AimState, QueueUltimateState, isPreparingQueueUltimate());
        AddTransition(ShieldState, QueueUltimateState, isPreparingQueueUltimate());
        AddTransition(IdleState, QueueUltimateState, isPreparingQueueUltimate());
        AddTransition(DashState, QueueUltimateState, isPreparingQueueUltimate());
        AddTransition(MovementState, QueueUltimateState, isPreparingQueueUltimate());
        AddTransition(ParryState, QueueUltimateState, isPreparingQueueUltimate());
        AddTransition(ReturnState, QueueUltimateState, isPreparingQueueUltimate());

        // QueueUltimateState -> Idle once it stops performing; unlike the bow ultimates, Attack2
        // need not be released.
        AddTransition(QueueUltimateState, IdleState, isQueueUltimated());

        // Aim, Shield, Idle, Dash, Movement, Parry, Return -> AutoBowState
        AddTransition(AimState, AutoBowState, isPreparingAutoBowShoot());
        AddTransition(ShieldState, AutoBowState, isPreparingAutoBowShoot());
        AddTransition(IdleState, AutoBowState, isPreparingAutoBowShoot());
        AddTransition(DashState, AutoBowState, isPreparingAutoBowShoot());
        AddTransition(MovementState, AutoBowState, isPreparingAutoBowShoot());
        AddTransition(ParryState, AutoBowState, isPreparingAutoBowShoot());
        AddTransition(ReturnState, AutoBowState, isPreparingAutoBowShoot());

        // AutoBowState -> Idle
        AddTransition(AutoBowState, IdleState, isAutoBowShootPerformed());

        // Shield, Idle, Dash, Movement, Parry, Return -> RotateState
        AddTransition(ShieldState, RotateState, isRotating());
        AddTransition(IdleState, RotateState, isRotating());
        AddTransition(DashState, RotateState, isRotating());
        AddTransition(MovementState, RotateState, isRotating());
        AddTransition(ReturnState, RotateState, isRotating());
        AddTransition(ParryState, RotateState, isRotating());

        // RotateState -> Idle
        AddTransition(RotateState, IdleState, isNotRotating());

        // Aim, Shield, Idle, Dash, Movement, Parry, Return -> ShotgunUltimateState
        AddTransition(AimState, ShotgunUltimateState, isPreparingShotgunBow());
        AddTransition(ShieldState, ShotgunUltimateState, isPreparingShotgunBow());
        AddTransition(IdleState, ShotgunUltimateState, isPreparingShotgunBow());
        AddTransition(DashState, ShotgunUltimateState, isPreparingShotgunBow());
        AddTransition(MovementState, ShotgunUltimateState, isPreparingShotgunBow());
        AddTransition(ReturnState, ShotgunUltimateState, isPreparingShotgunBow());
        AddTransition(ParryState, ShotgunUltimateState, isPreparingShotgunBow());

        // ShotgunUltimateState -> Idle.
        AddTransition(ShotgunUltimateState, IdleState, isShotgunBowUltimate());

        // Entered only after every transition is registered, so Idle's outgoing transitions
        // already exist when the machine starts.
        StateMachine.SetState(IdleState);
    }

    public override bool IsAiming()
    {
        // Bow aiming needs the base rule, an active bow, no damage state and no throw, queue or
        // shotgun ultimate in flight; the transitions into AimState pass this method itself as
        // their predicate.
        return base.IsAiming()
                && BowView != null
                && Inventory.IsActive(BowView.Equipment)
                && !DamageStateDefault.IsPerforming
                && !UltimateThrowState.IsFlying
                && !QueueUltimateState.IsStartShooting
                && !ShotgunUltimateState.IsStartShooting;
    }

    public override bool IsAimingAxe()
    {
        // The ternary binds last, so the whole && chain with the
        // ThrowUltimate-or-ReboundThrowUltimate pattern is its condition; when that chain holds,
        // the result is true only outside the damage state, otherwise false.
        return base.IsAimingAxe()
                && WeaponView != null
                && Inventory.IsActive(WeaponView.Equipment)
                && UltimateManager.WeaponUltimate is ThrowUltimate or ReboundThrowUltimate
                ? !DamageStateDefault.IsPerforming : false;
    }

    public override bool IsAimingBowUltimate()
    {
        // Same shape as IsAimingAxe for the four bow ultimates: if every condition holds, the
        // answer is whether the damage state is idle.
        return base.IsAimingBowUltimate()
                && BowView != null
                && Inventory.IsActive(BowView.Equipment)
                && (UltimateManager.WeaponUltimate is AutoBowUltimate || UltimateManager.WeaponUltimate is PowerShotUltimate
                || UltimateManager.WeaponUltimate is ShotgunBowUltimate || UltimateManager.WeaponUltimate is QueueBowUltimate)
                ? !DamageStateDefault.IsPerforming : false;
    }

    public override bool IsChangingHealthAllowed(float value)
    {
        // Health changes are refused while the rotate ultimate performs with a weapon equipped,
        // which keeps health fixed for that spin.
        return base.IsChangingHealthAllowed(value)
            && !(WeaponView != null
                && UltimateManager.WeaponUltimate is RotateUltimate
                && RotateState.IsPerforming);
    }

    public override bool IsPreparingThrow()
    {
        // The is pattern with or accepts either throw ultimate; every check must pass, including
        // Attack2 held and the ultimate being available.
        return WeaponView != null && PlayerInputManager.Attack2.Value
            && UltimateManager.WeaponUltimate is ThrowUltimate or ReboundThrowUltimate
            && UltimateManager.IsAvailable;
    }

    public override bool IsPreparingAutoBow()
    {
        // Each IsPreparing* below follows this pattern: the right view equipped, Attack2 held, and
        // an available ultimate of one specific type.
        return BowView != null && PlayerInputManager.Attack2.Value
            && UltimateManager.WeaponUltimate != null
            && UltimateManager.WeaponUltimate is AutoBowUltimate
            && UltimateManager.IsAvailable;
    }

    public override bool IsPreparingHummerUltimate()
    {
        return WeaponView != null && PlayerInputManager.Attack2.Value
            && UltimateManager.WeaponUltimate != null
            && UltimateManager.WeaponUltimate is HummerUltimate
            && UltimateManager.IsAvailable;
    }


    public override bool IsPreparingPowerShot()
    {
        return BowView != null && PlayerInputManager.Attack2.Value
            && UltimateManager.WeaponUltimate != null
            && UltimateManager.WeaponUltimate is PowerShotUltimate
            && UltimateManager.IsAvailable;
    }

    public override bool IsPreparingQueueUltimate()
    {
        return BowView != null && PlayerInputManager.Attack2.Value
            && UltimateManager.WeaponUltimate != null
            && UltimateManager.WeaponUltimate is QueueBowUltimate
            && UltimateManager.IsAvailable;
    }

    public override bool IsPreparingShotgunBow()
    {
        return BowView != null && PlayerInputManager.Attack2.Value
            && UltimateManager.WeaponUltimate != null
            && UltimateManager.WeaponUltimate is ShotgunBowUltimate
            && UltimateManager.IsAvailable;
    }

    public override DamageResponseData DealDamage(DamageData damageData)
    {
        // Outside the shield state hits go straight to the base handling, with no reduction, stun
        // or shake.
        if (CurrentState.Value != ShieldState)
        {
            return base.DealDamage(damageData);
        }

        // The shield lowers the damage first, and the reduced data is what the base receives at
        // the end.
        damageData = ShieldState.TryReduceDamage(damageData);

        // A perfect block needs both the perfect-block check and the stun check, plus a known
        // attacker; the attacker is stunned through its behaviour manager when it has one,
        // otherwise only the block sound plays.
        if (IsCanPerfectBlock() && ShieldState.IsCanStun() && damageData.Owner != null)
        {
            damageData.Owner.GetBehaviorManager()?.Stun(
                transform,
                StatsManagerPlayer.StunForce.Value,
                StatsManagerPlayer.StunDuration.Value,
                new FmodAudioData[] { new FmodAudioData("SFX/ShieldStun", transform) },
                playerStats.DefenceBreaking
            );
        }
        else
        {
            AudioManagerFmod.Play(new FmodAudioData("SFX/ShieldBlock", transform));
        }

        // Every shielded hit, blocked or perfect, shakes the camera with the same fixed parameters
        // before the reduced damage is applied.
        OnCameraShake.OnNext(new(2f, .2f));

        return base.DealDamage(damageData);
    }
}
