/*
 * Drives the knight player character through a state machine. Zenject calls Init first to store
 * the projectile factories, pools and stats. ConfigureStates then builds every state, passing
 * those stored objects straight into the constructors, so injection has to finish before it runs.
 * It also forwards shoot events, hooks up death, the shield-attack latch and parry contacts,
 * registers input-driven transition predicates and enters Idle. Those predicates re-read input,
 * stamina checks and other states' flags each time they are evaluated, so states gate each other
 * through flags such as IsPerforming, IsFlying and IsStartShooting. DealDamage sends blockable
 * hits taken while in ShieldState through the shield's reduction before the base damage path.
 */
using System;
using Models;
using Projectiles;
using Projectiles.Arrows;
using Projectiles.AxeProjectile;
using Projectiles.RotatedProjectile;
using ScrObj;
using States.Player;
using Tools;
using UI;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using Zenject;
using ScrObj.PlayerEquipments.DamagingEquipments;
using States;

public sealed class Knight : PlayerStateBehaviour
{
    /// <summary>
    /// Handed to DamageState as its duration when ConfigureStates runs, so changing it afterwards
    /// does not affect the state that was already built.
    /// </summary>
    [SerializeField]
    private float durationDamageState = 0.2f;
    
    /// <summary>
    /// Read through a lambda by ReturnState, so a change made at runtime takes effect on the next
    /// read.
    /// </summary>
    [SerializeField] private float audioStepReturnState = 0.45f;
    [SerializeField] private Sprite idleSprite;
    /// <summary>
    /// Passed by value to ParryState at configuration time.
    /// </summary>
    [SerializeField] private float durationParryState = 0.4f;
    /// <summary>
    /// Passed as a value to DashStatePlayer, together with durationDashState, when the state is
    /// constructed.
    /// </summary>
    [SerializeField] private int forceDashState = 25;
    [SerializeField] private float durationDashState = 0.25f;
    /// <summary>
    /// Read through a lambda by MovementState each time it is needed, unlike the dash and parry
    /// values that are copied at construction.
    /// </summary>
    [SerializeField] private float audioStepMovementState = 0.45f;

    /// <summary>
    /// Every state property stays null until ConfigureStates assigns it, and the Is* overrides
    /// below dereference several of them.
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
    /// A second AttackStatePlayer with its own stamina cost, audio and animation ids, entered only
    /// from ShieldState.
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
    /// These dependencies are set only by Init and are handed to state constructors in
    /// ConfigureStates.
    /// </summary>
    private Projectile.Factory arrowFactory;
    private AutoBowArrow.Pool autoBowArrowPool;
    private SplashRadius.Pool splashPool;
    private HummerSplash.Pool hummerSplashPool;
    private PowerShotArrow.Pool powerShotArrowPool;
    private AxeProjectile.Factory axeProjectileFactory;
    private ReboundAxeProjectile.Factory reboundAxeProjectile;
    private PlayerStats playerStats;
    private RotatedProjectile.Factory rotatedProjectileFactory;

    private PowerShootChargingVFX.Pool powerShootChargingVFX;

    /// <summary>
    /// Zenject method injection: the container calls this with the bound factories and pools, and
    /// the method only stores them.
    /// </summary>
    [Inject]
    private void Init(
        Projectile.Factory arrowFactory,
        AutoBowArrow.Pool autoBowArrowPool,
        PowerShotArrow.Pool powerShotArrowPool,
        SplashRadius.Pool splashPool,
        HummerSplash.Pool hummerSplashPool,
        Projectiles.AxeProjectile.AxeProjectile.Factory axeProjectileFactory,
        Projectiles.AxeProjectile.ReboundAxeProjectile.Factory reboundAxeProjectile,
        RotatedProjectile.Factory rotatedProjectileFactory,
        PlayerStats playerStats,
        PowerShootChargingVFX.Pool powerShootChargingVFX
    )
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
        base.Start();
        // Recomputes the target input direction every 10 ms for as long as the object lives;
        // AddTo(this) ties the subscription to this component's lifetime.
        Observable.Interval(TimeSpan.FromSeconds(0.01f)).Subscribe(_ => TargetManager.CalculateInputDirection()).AddTo(this);
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        // Forces Idle and the idle sprite on disable, so a re-enabled knight does not resume a
        // dash, attack or ultimate pose.
        ChangeState(IdleState);
        SpriteRenderer.sprite = idleSprite;
    }
    
    /// <summary>
    /// The checks run in order: base ability availability, an equipped bow, the shoot state's
    /// perfect-timing window, and the bow's own flag; the BowView null check must stay ahead of the
    /// BowView access.
    /// </summary>
    public override bool IsCanPerfectShoot()
    {
        return base.IsCanPerfectShoot() // isAbilityAvailable
               && BowView != null // is weapon active
               && ShootState.PerfectTimer.IsPerfect // timer not left the threshold
               && BowView.HasPerfect;
    }

    public override bool IsShootCharged()
    {
        // True only when a bow exists and its charge is at the maximum; with no bow it returns
        // false.
        return BowView != null && BowView.AttackCharge.IsMaxValue;
    }

    public override bool IsCanPerfectAttack()
    {
        // The same pattern for the melee weapon: base ability check, an equipped weapon, then the
        // weapon's reactive perfect flag.
        return base.IsCanPerfectAttack() // isAbilityAvailable
               && WeaponView != null // is weapon active
               && WeaponView.IsPerfectAvailable.Value;
    }

    public override bool IsAttackCharged()
    {
        return WeaponView != null && WeaponView.AttackCharge.IsMaxValue;
    }

    /// <summary>
    /// Adds the shield's stun readiness to the base check; both DealDamage and the parry trigger
    /// subscription rely on this combined result.
    /// </summary>
    public override bool IsCanPerfectBlock()
    {
        return base.IsCanPerfectBlock()
               && ShieldState.IsCanStun();
    }
    
    public override void SetIdle()
    {
        ChangeState(IdleState);
    }

    /// <summary>
    /// Builds every state before any subscription or transition refers to them. Lambdas that name
    /// later states, such as ShieldState's check on UltimateThrowState, are safe because they run
    /// only after configuration; plain arguments are evaluated immediately.
    /// </summary>
    public override void ConfigureStates()
    {
        // Idle supplies a zero velocity and has no audio clips.
        IdleState = new IdleStatePlayer(
            this,
            () => Vector2.zero,
            Array.Empty<AudioClip>(),
            "Idle"
        );

        // Walking audio is emitted from this transform, with the step interval read lazily from
        // audioStepMovementState.
        MovementState = new MovementStatePlayer(
            this,
            new FmodAudioData("Actors/Players/Walking", transform),
            () => audioStepMovementState,
            "Walking"
        );
        
        // The dash direction falls back to the last direction when there is no movement input; for
        // example, after moving left and releasing the stick, Movement is zero, so the dash uses
        // LastDirection (left). The second lambda reports whether the dash began from Prepare,
        // Shoot or Return. The third clears melee and bow charge and perfect flags, so a dash
        // cancels any pending charged or perfect hit.
        DashState = new DashStatePlayer(
            this,
            EffectManager,
            () => 
                PlayerInputManager.Movement.Value == Vector2.zero
                    ? PlayerInputManager.LastDirection.Value
                    : PlayerInputManager.Movement.Value,
            () => 
                StateMachine.previousState.Value is PrepareStatePlayer 
                or ShootStatePlayer 
                or ReturnStatePlayer,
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
            fmodAudioData: new FmodAudioData("Actors/Players/Dashing", transform)
        );

        // Parry has zero velocity and lasts durationParryState seconds.
        ParryState = new ParryStatePlayer(this,new FmodAudioData("Actors/Players/Knight/ParryState", transform), () => Vector2.zero, durationParryState, "Parry");
        
        // The charge multiplier, perfect window and perfect multiplier are read from
        // playerStats.AttackData on every call, so stat changes apply without rebuilding the
        // state.
        PrepareState = new PrepareStatePlayer(
            this,
            null,
            () => playerStats.AttackData.maxChargeDamageMultiplier,
            () => playerStats.AttackData.perfectTimingDuration,
            () => playerStats.AttackData.perfectMultiplier,
            "Prepare"
        );

        // The stamina cost comes from the stats manager each time; the weapon view is whichever
        // one PrepareState recorded, which ties the attack to the weapon that was charged.
        AttackState = new AttackStatePlayer(
            this,
            BodyDirectionalTransforms,
            () => StatsManagerPlayer.AttackStaminaCost.Value,
            () => PrepareState.CurrentWeaponView,
            new FmodAudioData("Actors/Players/AttackShort", transform),
            "Attack",
            null
        );

        // The cost is the normal attack cost times the shield multiplier; for example, a base cost
        // of 10 with a multiplier of 1.5 costs 15 stamina.
        AttackStateFromShield = new AttackStatePlayer(
            this,
            BodyDirectionalTransforms,
            () => StatsManagerPlayer.AttackStaminaCost.Value * StatsManagerPlayer.AttackFromShieldStaminaMultiplier.Value,
            () => PrepareState.CurrentWeaponView,
            new FmodAudioData("Actors/Players/AttackLong", transform),
            "Attack2",
            "Attack"
        );

        // Return follows AttackState.Direction, so the recovery motion matches the swing that came
        // before it.
        ReturnState = new ReturnStatePlayer(
            this,
            BodyDirectionalTransforms,
            () => AttackState.Direction,
            new FmodAudioData("Actors/Players/Walking", transform),
            () => audioStepReturnState,
            () => WeaponView,
            "Return",
            "Idle",
            "Walking"
        );

        // Damage plays a hit sound, has no voice clip, and lasts durationDamageState seconds.
        DamageState = new DamageState(
            this,
            new FmodAudioData("Actors/Players/Hitting", transform),
            voiceAudioData: null,
            duration: durationDamageState,
            id: "Damage"
        );
        DeathState = new DeathStatePlayer(this, "Death");

        // Movement speed while shooting is speed times the shoot modificator; for example, 6 × 0.5
        // gives 3. The aiming lambda is false whenever the next state is a dash, even if the aim
        // button is still held.
        ShootState = new ShootStatePlayer(
            this,
            arrowFactory,
            () => StatsManager.Speed.Value * playerStats.ShootData.shootMoveSpeedModificator,
            () => StateMachine.nextState.Value is not DashStatePlayer && PlayerInputManager.Aiming.Value,
            () => playerStats.ShootData.perfectTimingDuration,
            () => playerStats.ShootData.maxChargeDamageMultiplier,
            () => playerStats.ShootData.perfectMultiplier,
            "Shoot",
            "AimWalking",
            "AimIdle"
        );

        // Aim uses the same reduced speed as Shoot, but it has no projectile factory.
        AimState = new  AimStatePlayer(
            this,
            () => StatsManager.Speed.Value * playerStats.ShootData.shootMoveSpeedModificator,
            "Aim",
            "AimWalking",
            "AimIdle"
        );
        
        // The condition lambda is false while the thrown axe is flying or a queue or shotgun
        // ultimate has started shooting.
        ShieldState = new ShieldStatePlayer(
            this,
            () => StatsManager.Speed.Value * playerStats.ShootData.shootMoveSpeedModificator,
            () => !UltimateThrowState.IsFlying && !QueueUltimateState.IsStartShooting && !ShotgunUltimateState.IsStartShooting,
            "Shield",
            "ShieldWalking",
            "ShieldIdle",
            false
        );
        
        // The throw ultimate fires rebound axe projectiles and charges the shoot stamina cost.
        UltimateThrowState = new UltimateThrowStatePlayer(
            this,
            reboundAxeProjectile,
            () => playerStats.ShootData.shootStaminaCost,
            null,
            "Prepare2",
            "Attack",
            "Prepare"
        );
        
        // The rotate ultimate spawns rotated projectiles, pays the shoot stamina cost and moves at
        // the reduced aim speed.
        RotateState = new RotateStatePlayer(
            this,
            rotatedProjectileFactory,
            () => playerStats.ShootData.shootStaminaCost,
            () => StatsManager.Speed.Value * playerStats.ShootData.shootMoveSpeedModificator,
            "Attack3",
            "AimWalking",
            "AimIdle"
        );
        
        // Auto-bow shots draw arrows from the pool and splash effects from splashPool.
        AutoBowState = new AutoBowStatePlayer(
            this,
            autoBowArrowPool,
            splashPool,
            () => StatsManager.Speed.Value * playerStats.ShootData.shootMoveSpeedModificator,
            "AutoBowShoot",
            "AimWalking",
            "AimIdle"
        );
        
        // Unlike the lambdas above, the stamina cost here is multiplied once as the state is
        // built, using the multiplier from playerStats, so later stat changes do not alter it.
        HummerUltimateState = new HummerUltimateStatePlayer(
            this,
            hummerSplashPool,
            StatsManagerPlayer.AttackStaminaCost.Value * playerStats.AttackFromShieldStaminaMultiplier,
            new[]
            {
                TryGetAudioClass("Slashing long 1"),
                TryGetAudioClass("Slashing long 2"),
            },
            "HummerUltimate",
            "Attack"
        );

        // Power shot takes arrows from its own pool and plays a charge sound from this transform.
        PowerShotState = new PowerShotStatePlayer(
            this,
            powerShotArrowPool,
            "PowerShot",
            "AimWalking",
            "AimIdle",
            new FmodAudioData("Actors/Players/Classes/Miner/ShootCharge", transform)
        );
        
        // The queue ultimate reuses the normal arrow factory and the reduced aim speed.
        QueueUltimateState = new QueueUltimateStatePlayer(
            this,
            arrowFactory,
            () => StatsManager.Speed.Value * playerStats.ShootData.shootMoveSpeedModificator,
            "QueueUltimate",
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
        
        // The shotgun ultimate also fires through the normal arrow factory.
        ShotgunUltimateState = new ShotgunUltimateStatePlayer(
            this,
            arrowFactory,
            () => StatsManager.Speed.Value * playerStats.ShootData.shootMoveSpeedModificator,
            "ShotgunBowShoot",
            "AimWalking",
            "AimIdle"
        );

        // The base class uses these as its fallback, damage and idle states; DamageStateDefault is
        // what the damage transitions below refer to.
        StateDefault = IdleState;
        DamageStateDefault = DamageState;
        IdleStateDefault = IdleState;

        // Re-publishes the shoot state's events on the knight's own subjects, so listeners
        // subscribe to the character rather than to a state.
        ShootState.OnPerfectShoot.Subscribe(arrow => OnPerfectShoot.OnNext(arrow)).AddTo(this);
        ShootState.OnChargedShoot.Subscribe(arrow => OnChargedShoot.OnNext(arrow)).AddTo(this);
        ShootState.OnShoot.Subscribe(arrow => OnShoot.OnNext(arrow)).AddTo(this);
        
        // On death, input is cut off at once; 100 ms later DeathState is set directly on the state
        // machine, bypassing every transition predicate.
        OnDied
            .Do(_ => PlayerInputManager.SetActive(false))
            .Delay(TimeSpan.FromMilliseconds(100))
            .Subscribe(_ => StateMachine.SetState(DeathState))
            .AddTo(this);

        // An interrupted attack runs ReturnState's enter and exit back to back and resets the
        // weapon direction, so pose and weapon are restored without staying in Return.
        AttackState.OnInterrupted.Subscribe(_ =>
            {
                ReturnState.OnEnter();
                ReturnState.OnExit();
                if (WeaponView != null)
                    WeaponView.ResetDirection();
            })
            .AddTo(this);
        
        // Re-arms the shield-attack latch each time AltAttack is released. Skip(1) drops the value
        // emitted on subscription, and together with isAttackingFromShield clearing the flag, this
        // allows one shield attack per press: holding the button attacks once, and it must be
        // released before the next attack.
        PlayerInputManager.AltAttack
            .Skip(1)
            .Where(x => !x)
            .Select(_ => true)
            .Subscribe(x => isAttackFromShieldAvailable = x)
            .AddTo(this);

        // A parry stuns whatever entered the trigger, but only when perfect block is allowed and
        // the current state's exact type is ParryStatePlayer; subclasses do not match. The target
        // is the StateManager in the collider's parents, and contacts without one are filtered
        // out.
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
                            new FmodAudioData("SFX/ShieldStun", transform)
                        },
                    playerStats.DefenceBreaking
                );
                // Uses the inherited cameraShakeParams pair; the shield path in DealDamage uses
                // the fixed (2, .2f) instead.
                OnCameraShake.OnNext((cameraShakeParams.Item1, cameraShakeParams.Item2));
            })
            .AddTo(this);
        
        // Each helper returns a new delegate, so every AddTransition call below gets its own
        // predicate instance.
        Func<bool> isMoving()
        {
            return () => PlayerInputManager.Movement.Value != Vector2.zero &&
                         !PlayerInputManager.Aiming.Value;
        }

        Func<bool> isNotMoving()
        {
            return () => PlayerInputManager.Movement.Value == Vector2.zero;
        }

        // A dash needs the dash input and enough stamina for the dash cost. It is also blocked
        // only when a weapon is present, the ultimate is a RotateUltimate and RotateState is
        // running, so nothing can dash out of a spin.
        Func<bool> isDashing()
        {
            return () => (PlayerInputManager.Dash.Value &&
                          IsChangingStaminaAllowed(DashState.StaminaCost)) &&
                         (WeaponView == null || WeaponView.Weapon == null ||
                          (UltimateManager.WeaponUltimate is not RotateUltimate || !RotateState.IsPerforming));
        }

        Func<bool> isNotDashing()
        {
            return () => !DashState.IsPerforming;
        }

        // Charging starts on Attack without Attack2, only when no attack is running, stamina
        // covers the attack cost, the player is not aiming and no throw, queue or shotgun ultimate
        // is active.
        Func<bool> isPreparing()
        {
            return () => WeaponView != null &&
                         PlayerInputManager.Attack.Value &&
                         !PlayerInputManager.Attack2.Value &&
                         !AttackState.IsPerforming &&
                         IsChangingStaminaAllowed(AttackState.StaminaCost.Invoke()) &&
                         !IsAiming() &&
                         !UltimateThrowState.IsFlying && !QueueUltimateState.IsStartShooting && !ShotgunUltimateState.IsStartShooting;
        }

        // Evaluating this predicate has a side effect: a true result clears
        // isAttackFromShieldAvailable, so it cannot fire again until the AltAttack release
        // subscription re-arms the flag.
        Func<bool> isAttackingFromShield()
        {
            return () =>
            {
                var result = WeaponView != null &&
                             PlayerInputManager.AltAttack.Value &&
                             !PlayerInputManager.Attack2.Value &&
                             isAttackFromShieldAvailable &&
                             !AttackState.IsPerforming &&
                             IsChangingStaminaAllowed(AttackStateFromShield.StaminaCost.Invoke()) &&
                             !IsAiming() &&
                             !UltimateThrowState.IsFlying && !QueueUltimateState.IsStartShooting && !ShotgunUltimateState.IsStartShooting;
                if (result)
                    isAttackFromShieldAvailable = false;
                return result;
            };
        }

        // After damage ends, the knight goes back into charging only if the state before the
        // damage was Prepare.
        Func<bool> isRestorePreparing()
        {
            return () => !DamageStateDefault.IsPerforming &&
                         StateMachine.previousState.Value is PrepareStatePlayer;
        }

        // The attack fires on releasing Attack, but only after PrepareState reports a charge and
        // while the weapon is active and no ultimate is flying or shooting.
        Func<bool> isAttacking()
        {
            return () => WeaponView != null &&
                         !PlayerInputManager.Attack.Value &&
                         WeaponView.isActiveAndEnabled &&
                        PrepareState.HasCharged && !UltimateThrowState.IsFlying && !QueueUltimateState.IsStartShooting && !ShotgunUltimateState.IsStartShooting;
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

        Func<bool> isNotParrying()
        {
            return () => !ParryState.IsPerforming;
        }

        // Excludes a previous Prepare state, so this exit never competes with isRestorePreparing
        // for the same frame.
        Func<bool> isNotDamaging()
        {
            return () => !DamageStateDefault.IsPerforming &&
                         !(StateMachine.previousState.Value is PrepareStatePlayer);
        }

        Func<bool> isNotAiming()
        {
            return () => !PlayerInputManager.Aiming.Value;
        }

        // Shooting and aiming differ only in the stamina check. For example, with a shoot cost of
        // 20 and 25 stamina this predicate holds; with 15 stamina isAiming holds instead, and the
        // bow is raised without firing.
        Func<bool> isShooting()
        {
            return () => BowView != null &&
                         PlayerInputManager.Aiming.Value &&
                         IsChangingStaminaAllowed(playerStats.ShootData.shootStaminaCost) &&
                         Inventory.IsActive(BowView.Equipment);
        }
        
        Func<bool> isAiming()
        {
            return () => BowView != null &&
                         PlayerInputManager.Aiming.Value &&
                         !IsChangingStaminaAllowed(playerStats.ShootData.shootStaminaCost) &&
                         Inventory.IsActive(BowView.Equipment);
        }

        // Shooting ends when aiming is released, when AltAttack is up while a shot is in progress,
        // or when an automatic bow has reached maximum charge.
        Func<bool> isNotShooting()
        {
            return () => !PlayerInputManager.Aiming.Value ||
                         (!PlayerInputManager.AltAttack.Value && ShootState.IsPerforming) ||
                         (ShootState.IsMaxCharge && BowView != null && BowView.Bow.IsAuto);
        }

        Func<bool> isAimWithShield()
        {
            return () => PlayerInputManager.Aiming.Value && ShieldView != null && Inventory.IsActive(ShieldView.Equipment);
        }

        // The throw is prepared through IsPreparingThrow, plus a free attack slot, enough stamina
        // for the throw and no bow aiming.
        Func<bool> isPreparingThrow()
        {
            return () => WeaponView != null &&
                         IsPreparingThrow() &&
                         !AttackState.IsPerforming &&
                         IsChangingStaminaAllowed(UltimateThrowState.StaminaCost) &&
                         !IsAiming();
        }

        // UltimateThrowState exits to Idle only when Attack2 is released with full weapon charge,
        // the ultimate is available, stamina suffices, Attack is up and the throw state is still
        // performing.
        Func<bool> isThrowing()
        {
            return () => WeaponView != null &&
                         !PlayerInputManager.Attack2.Value &&
                         WeaponView.AttackCharge.IsMaxValue &&
                         UltimateManager.WeaponUltimate != null && UltimateManager.IsAvailable &&
                         WeaponView.isActiveAndEnabled &&
                         IsChangingStaminaAllowed(UltimateThrowState.StaminaCost) &&
                         !PlayerInputManager.Attack.Value && UltimateThrowState.IsPerforming;
        }

        // A spin needs Attack2 held, a RotateUltimate that is available, and stamina for
        // RotateState's cost.
        Func<bool> isRotating()
        {
            return () => WeaponView != null &&
                         PlayerInputManager.Attack2.Value && UltimateManager.WeaponUltimate != null &&
                         UltimateManager.WeaponUltimate is RotateUltimate && UltimateManager.IsAvailable &&
                         IsChangingStaminaAllowed(RotateState.StaminaCost);
        }

        Func<bool> isPreparingAutoBowShoot()
        {
            return () => IsPreparingAutoBow() &&
                         !AttackState.IsPerforming &&
                         IsChangingStaminaAllowed(AutoBowState.StaminaCost);
        }
        
        Func<bool> isPreparingShotgunBow()
        {
            return () => IsPreparingShotgunBow() &&
                         !AttackState.IsPerforming &&
                         IsChangingStaminaAllowed(ShotgunUltimateState.StaminaCost);
        }

        // The shotgun ultimate ends once its state stops performing and Attack2 is released.
        Func<bool> isShotgunBowUltimate()
        {
            return () => !ShotgunUltimateState.IsPerforming &&
                         !PlayerInputManager.Attack2.Value;
        }
        
        // Stamina is checked against AutoBowState's cost, and the state is entered only if the
        // queue ultimate is not already performing.
        Func<bool> isPreparingQueueUltimate()
        {
            return () => IsPreparingQueueUltimate() &&
                         !AttackState.IsPerforming &&
                         !QueueUltimateState.IsPerforming &&
                         IsChangingStaminaAllowed(AutoBowState.StaminaCost);
        }

        // The same exit rule as the shotgun ultimate: the state has stopped performing and Attack2
        // is no longer held.
        Func<bool> isAutoBowShootPerformed()
        {
            return () => !AutoBowState.IsPerforming &&
                         !PlayerInputManager.Attack2.Value;
        }

        Func<bool> isPreparingPowerShot()
        {
            return () => IsPreparingPowerShot() &&
                         !AttackState.IsPerforming &&
                         IsChangingStaminaAllowed(PowerShotState.StaminaCost);
        }
        
        Func<bool> isPowerShotPerformed()
        {
            return () => !PowerShotState.IsPerforming &&
                         !PlayerInputManager.Attack2.Value;
        }

        Func<bool> isQueueUltimated()
        {
            return () => !QueueUltimateState.IsPerforming;
        }

        // The hammer ultimate is gated like the throw: the ultimate input check, a free attack
        // slot, stamina and no bow aiming.
        Func<bool> isPreparingHummerUltimate()
        {
            return () => IsPreparingHummerUltimate() &&
                         !AttackState.IsPerforming &&
                         IsChangingStaminaAllowed(HummerUltimateState.StaminaCost) &&
                         !IsAiming();
        }

        Func<bool> isHummerUltimatePerformed()
        {
            return () => !HummerUltimateState.IsPerforming;
        }

        Func<bool> isNotRotating()
        {
            return () => !RotateState.IsPerforming;
        }


        // Each call registers a source state, a target state and a predicate for the base state
        // machine; states with no listed outgoing transition, such as DeathState, can only be left
        // through direct SetState calls.
        AddTransition(IdleState, MovementState, isMoving());
        AddTransition(MovementState, IdleState, isNotMoving());
        AddTransition(IdleState, DashState, isDashing());
        AddTransition(MovementState, DashState, isDashing());
        AddTransition(AttackState, DashState, isDashing());
        AddTransition(AttackStateFromShield, DashState, isDashing());
        AddTransition(HummerUltimateState, DashState, isDashing());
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
        AddTransition(ParryState, IdleState, isNotParrying());
        // Damage can resume shooting, charging or shielding, or fall back to Idle; the prepare and
        // idle predicates exclude each other through the previous-state check.
        AddTransition(DamageStateDefault, ShootState, isShooting());
        AddTransition(DamageStateDefault, PrepareState, isRestorePreparing());
        AddTransition(DamageStateDefault, ShieldState, isAimWithShield());
        AddTransition(DamageStateDefault, IdleState, isNotDamaging());
        AddTransition(MovementState, ShootState, isShooting());
        AddTransition(IdleState, ShootState, isShooting());
        AddTransition(ReturnState, ShootState, isShooting());
        AddTransition(ShootState, IdleState, isNotShooting());
        
        // Aim is entered from the same states as Shoot, but only when stamina is short of the
        // shoot cost, and it is left as soon as aiming is released.
        AddTransition(MovementState, AimState, isAiming());
        AddTransition(IdleState, AimState, isAiming());
        AddTransition(ReturnState, AimState, isAiming());
        AddTransition(AimState, IdleState, isNotAiming());
        
        // Each ultimate can start from most active states, and each returns only to Idle once its
        // own exit predicate holds.
        AddTransition(ShieldState, UltimateThrowState, isPreparingThrow());
        AddTransition(IdleState, UltimateThrowState, isPreparingThrow());
        AddTransition(DashState, UltimateThrowState, isPreparingThrow());
        AddTransition(MovementState, UltimateThrowState, isPreparingThrow());
        AddTransition(ParryState, UltimateThrowState, isPreparingThrow());
        AddTransition(ReturnState, UltimateThrowState, isPreparingThrow());
        
        AddTransition(UltimateThrowState, IdleState, isThrowing());
        
        AddTransition(ShieldState, HummerUltimateState, isPreparingHummerUltimate());
        AddTransition(IdleState, HummerUltimateState, isPreparingHummerUltimate());
        AddTransition(DashState, HummerUltimateState, isPreparingHummerUltimate());
        AddTransition(MovementState, HummerUltimateState, isPreparingHummerUltimate());
        AddTransition(ParryState, HummerUltimateState, isPreparingHummerUltimate());
        AddTransition(ReturnState, HummerUltimateState, isPreparingHummerUltimate());
        
        AddTransition(HummerUltimateState, IdleState, isHummerUltimatePerformed());

        AddTransition(ShootState, PowerShotState, isPreparingPowerShot());
        AddTransition(ShieldState, PowerShotState, isPreparingPowerShot());
        AddTransition(IdleState, PowerShotState, isPreparingPowerShot());
        AddTransition(DashState, PowerShotState, isPreparingPowerShot());
        AddTransition(MovementState, PowerShotState, isPreparingPowerShot());
        AddTransition(ParryState, PowerShotState, isPreparingPowerShot());
        AddTransition(ReturnState, PowerShotState, isPreparingPowerShot());

        AddTransition(PowerShotState, IdleState, isPowerShotPerformed());
        
        AddTransition(ShootState, QueueUltimateState, isPreparingQueueUltimate());
        AddTransition(ShieldState, QueueUltimateState, isPreparingQueueUltimate());
        AddTransition(IdleState, QueueUltimateState, isPreparingQueueUltimate());
        AddTransition(DashState, QueueUltimateState, isPreparingQueueUltimate());
        AddTransition(MovementState, QueueUltimateState, isPreparingQueueUltimate());
        AddTransition(ParryState, QueueUltimateState, isPreparingQueueUltimate());
        AddTransition(ReturnState, QueueUltimateState, isPreparingQueueUltimate());

        AddTransition(QueueUltimateState, IdleState, isQueueUltimated());
        
        AddTransition(ShootState, AutoBowState, isPreparingAutoBowShoot());
        AddTransition(ShieldState, AutoBowState, isPreparingAutoBowShoot());
        AddTransition(IdleState, AutoBowState, isPreparingAutoBowShoot());
        AddTransition(DashState, AutoBowState, isPreparingAutoBowShoot());
        AddTransition(MovementState, AutoBowState, isPreparingAutoBowShoot());
        AddTransition(ParryState, AutoBowState, isPreparingAutoBowShoot());
        AddTransition(ReturnState, AutoBowState, isPreparingAutoBowShoot());

        AddTransition(AutoBowState, IdleState, isAutoBowShootPerformed());
        
        AddTransition(ShootState, RotateState, isRotating());
        AddTransition(ShieldState, RotateState, isRotating());
        AddTransition(IdleState, RotateState, isRotating());
        AddTransition(DashState, RotateState, isRotating());
        AddTransition(MovementState, RotateState, isRotating());
        AddTransition(ReturnState, RotateState, isRotating());
        AddTransition(ParryState, RotateState, isRotating());
        AddTransition(RotateState, IdleState, isNotRotating());
        
        AddTransition(ShootState, ShotgunUltimateState, isPreparingShotgunBow());
        AddTransition(ShieldState, ShotgunUltimateState, isPreparingShotgunBow());
        AddTransition(IdleState, ShotgunUltimateState, isPreparingShotgunBow());
        AddTransition(DashState, ShotgunUltimateState, isPreparingShotgunBow());
        AddTransition(MovementState, ShotgunUltimateState, isPreparingShotgunBow());
        AddTransition(ReturnState, ShotgunUltimateState, isPreparingShotgunBow());
        AddTransition(ParryState, ShotgunUltimateState, isPreparingShotgunBow());

        AddTransition(ShotgunUltimateState, IdleState, isShotgunBowUltimate());

        // Enters Idle directly, without evaluating any predicate.
        StateMachine.SetState(IdleState);
    }

    /// <summary>
    /// Aiming requires the base check, an active equipped bow, no ongoing damage and no active
    /// throw, queue or shotgun ultimate; both the preparing and attack predicates use this to block
    /// melee while aiming.
    /// </summary>
    public override bool IsAiming()
    {
        return base.IsAiming()
               && BowView != null
               && Inventory.IsActive(BowView.Equipment)
               && !DamageStateDefault.IsPerforming && !UltimateThrowState.IsFlying && !QueueUltimateState.IsStartShooting && !ShotgunUltimateState.IsStartShooting;
    }
    
    /// <summary>
    /// Axe aiming applies only when the equipped weapon's ultimate is one of the two throw kinds.
    /// </summary>
    public override bool IsAimingAxe()
    {
        return base.IsAimingAxe()
               && WeaponView != null
               && Inventory.IsActive(WeaponView.Equipment)
               && (UltimateManager.WeaponUltimate is ThrowUltimate or ReboundThrowUltimate)
               && !DamageStateDefault.IsPerforming;
    }
    
    /// <summary>
    /// Bow-ultimate aiming covers the four bow ultimates and is suppressed while damage is in
    /// progress.
    /// </summary>
    public override bool IsAimingBowUltimate()
    {
        return base.IsAimingBowUltimate()
               && BowView != null
               && Inventory.IsActive(BowView.Equipment)
               && (UltimateManager.WeaponUltimate is AutoBowUltimate or PowerShotUltimate or ShotgunBowUltimate or QueueBowUltimate)
               && !DamageStateDefault.IsPerforming;
    }

    /// <summary>
    /// Health changes are refused while a RotateUltimate spin is running, which makes the knight
    /// immune to health changes for the duration of the spin.
    /// </summary>
    public override bool IsChangingHealthAllowed(float value)
    {
        return base.IsChangingHealthAllowed(value)
               && (WeaponView == null || UltimateManager.WeaponUltimate is not RotateUltimate ||
                   !RotateState.IsPerforming);
    }
    
    /// <summary>
    /// The type pattern `is ThrowUltimate or ReboundThrowUltimate` binds before `&amp;&amp;`, so
    /// availability is checked in addition to either throw type.
    /// </summary>
    public override bool IsPreparingThrow()
    {
        return WeaponView != null &&
               PlayerInputManager.Attack2.Value &&
               UltimateManager.WeaponUltimate is ThrowUltimate or ReboundThrowUltimate &&
               UltimateManager.IsAvailable;
    }
    
    /// <summary>
    /// The five IsPreparing* methods share this shape: the matching view exists, Attack2 is held,
    /// the ultimate is of the specific type, and it is available.
    /// </summary>
    public override bool IsPreparingAutoBow()
    {
        return BowView != null &&
               PlayerInputManager.Attack2.Value &&
               UltimateManager.WeaponUltimate != null &&
               UltimateManager.WeaponUltimate is AutoBowUltimate &&
               UltimateManager.IsAvailable;
    }

    public override bool IsPreparingHummerUltimate()
    {
        return WeaponView != null &&
               PlayerInputManager.Attack2.Value &&
               UltimateManager.WeaponUltimate != null &&
               UltimateManager.WeaponUltimate is HummerUltimate &&
               UltimateManager.IsAvailable;
    }
    
    public override bool IsPreparingPowerShot()
    {
        return BowView != null &&
               PlayerInputManager.Attack2.Value &&
               UltimateManager.WeaponUltimate != null &&
               UltimateManager.WeaponUltimate is PowerShotUltimate &&
               UltimateManager.IsAvailable;
    }
    
    public override bool IsPreparingQueueUltimate()
    {
        return BowView != null &&
               PlayerInputManager.Attack2.Value &&
               UltimateManager.WeaponUltimate != null &&
               UltimateManager.WeaponUltimate is QueueBowUltimate &&
               UltimateManager.IsAvailable;
    }
    
    public override bool IsPreparingShotgunBow()
    {
        return BowView != null &&
               PlayerInputManager.Attack2.Value &&
               UltimateManager.WeaponUltimate != null &&
               UltimateManager.WeaponUltimate is ShotgunBowUltimate &&
               UltimateManager.IsAvailable;
    }
    
    /// <summary>
    /// Non-blockable hits, and any hit outside ShieldState, go straight to base damage. Otherwise
    /// the shield reduces the damage first. A perfect block with a known owner stuns that owner
    /// through its behaviour manager; any other shielded hit plays the block sound. Every shielded
    /// hit shakes the camera, and the reduced damage then goes to base.
    /// </summary>
    public override DamageResponseData DealDamage(DamageData damageData)
    {
        if (CurrentState.Value != ShieldState || !damageData.IsBlockable)
            return base.DealDamage(damageData);

        damageData = ShieldState.TryReduceDamage(damageData);
        if (IsCanPerfectBlock() && ShieldState.IsCanStun() && damageData.Owner != null)
        {
            damageData.Owner.GetBehaviorManager()?.Stun(
                transform,
                StatsManagerPlayer.StunForce.Value,
                StatsManagerPlayer.StunDuration.Value,
                new[] { new FmodAudioData("SFX/ShieldStun", transform) },
                playerStats.DefenceBreaking
            );
        }
        else
        {
            AudioManagerFmod.Play(new FmodAudioData("SFX/ShieldBlock", transform));
        }


        // A fixed shake strength and duration apply to every shielded hit, whether it was a stun
        // or a plain block.
        OnCameraShake.OnNext((2, .2f));
        return base.DealDamage(damageData);
    }

    /// <summary>
    /// The latch read and cleared by isAttackingFromShield and re-armed by the AltAttack release
    /// subscription; it starts true, so the first shield attack needs no prior release.
    /// </summary>
    private bool isAttackFromShieldAvailable = true;
}
