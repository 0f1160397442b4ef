/*
 * Drives a bow-wielding player character as a state machine. Init stores the injected arrow
 * factory, pools and stats. ConfigureStates then builds each player state, passing lambdas that
 * read live input, stats and weapon views, and registers transitions between states as predicate
 * functions. It also forwards the shoot states' events to this behaviour's own subjects and shows
 * or hides the power-shot charge effect as the current state changes. Attack and shoot inputs swap
 * between gamepad and other devices. Each ultimate state is entered while Attack2 is held and its
 * ultimate type is available. It returns to Idle once it stops performing and Attack2 is released.
 */
using System;
using States.Player;
using UnityEngine;
using Zenject;
using States;
using Projectiles.Arrows;
using Projectiles;
using UniRx;
using UniRx.Triggers;
using Models;
using ScrObj.PlayerEquipments.DamagingEquipments;

public sealed class Archer : PlayerStateBehaviour
{
    /// <summary>
    /// Sprite put back on the renderer in OnDisable, after the machine is forced to Idle.
    /// </summary>
    [SerializeField] private Sprite idleSprite;
    /// <summary>
    /// Copied into DamageState once at construction, so changing it later in the inspector does not
    /// affect an existing DamageState.
    /// </summary>
    [SerializeField] private float durationDamageState = 0.2f;
    [SerializeField] private float audioStepReturnState  = 0.45f;
    /// <summary>
    /// Dash force and duration are passed by value when ConfigureStates runs, unlike
    /// audioStepMovementState, which is read through a lambda on every call.
    /// </summary>
    [SerializeField] private int forceDashState = 25;
    [SerializeField] private float durationDashState = 0.25f;
    /// <summary>
    /// Read lazily by MovementState's audioStep lambda, so runtime edits take effect on the next
    /// step.
    /// </summary>
    [SerializeField] private float audioStepMovementState = 0.45f;
    /// <summary>
    /// Prefab for the power-shot charge effect; it is instantiated at most once, on the first
    /// CurrentState notification in ConfigureStates, and parked at powerShootChargingVFXPlace.
    /// </summary>
    [SerializeField] private PowerShootChargingVFX powerShootChargingVFXGO;
    [SerializeField] private Transform powerShootChargingVFXPlace;
    
    /// <summary>
    /// Captured by value when the states are constructed, so Init must have run before
    /// ConfigureStates or those states receive null.
    /// </summary>
    private Projectile.Factory arrowFactory;
    private AutoBowArrow.Pool autoBowArrowPool;
    private SplashRadius.Pool splashPool;
    private PowerShotArrow.Pool powerShotArrowPool;
    private ScrObj.PlayerStats playerStats;
    /// <summary>
    /// The primary weapon view cast to BowWeaponView; it is null whenever that view is not a bow,
    /// which disables the attack predicates below.
    /// </summary>
    private BowWeaponView bowWeaponView => Inventory.PrimaryWeaponView.Value as BowWeaponView;
    /// <summary>
    /// Created on first use and reused afterwards; only its visibility toggles with the power-shot
    /// state.
    /// </summary>
    private PowerShootChargingVFX powerShootChargingVFXInstant;
    
    public ShootStatePlayer ShootState { get; private set; }
    public IdleStatePlayer IdleState { get; private set; }
    public AimStatePlayer AimState { get; private set; }
    public MovementStatePlayer MovementState { get; private set; }
    public DashStatePlayer DashState { get; private set; }
    public BowAttackStatePlayer AttackState { get; private set; }
    public DamageState DamageState { get; private set; }
    public DeathStatePlayer DeathState { get; private set; }
    public AutoBowStatePlayer AutoBowState { get; private set; }
    public PowerShotStatePlayer PowerShotState { get; private set; }
    public QueueUltimateStatePlayer QueueUltimateState { get; private set; }
    public ShotgunUltimateStatePlayer ShotgunUltimateState { get; private set; }
    
    [Inject]
    private void Init(Projectile.Factory arrowFactory, AutoBowArrow.Pool autoBowArrowPool,
        PowerShotArrow.Pool powerShotArrowPool, SplashRadius.Pool splashPool, ScrObj.PlayerStats playerStats)
    {
        this.arrowFactory = arrowFactory;
        this.autoBowArrowPool = autoBowArrowPool;
        this.powerShotArrowPool = powerShotArrowPool;
        this.splashPool = splashPool;
        this.playerStats = playerStats;
    }

    /// <summary>
    /// Polls TargetManager every 10 ms (about 100 times a second) for the input direction. AddTo
    /// ties the subscription's lifetime to this component.
    /// </summary>
    protected override void Start()
    {
        base.Start();

        Observable.Interval(TimeSpan.FromSeconds(0.01f)).Subscribe(_ =>
        {
            TargetManager.CalculateInputDirection();
        }).AddTo(this);
    }

    /// <summary>
    /// Forcing Idle on disable means re-enabling starts from Idle rather than from whatever state
    /// was active, and the idle sprite replaces the last displayed frame.
    /// </summary>
    protected override void OnDisable()
    {
        base.OnDisable();
        
        ChangeState(IdleState);
        SpriteRenderer.sprite = idleSprite;
    }
    
    /// <summary>
    /// All three conditions must hold: a bow view exists, the attack state's perfect timer is
    /// inside its window, and the bow supports perfect shots.
    /// </summary>
    public override bool IsCanPerfectShoot()
    {
        return BowWeaponView != null && AttackState.PerfectTimer.IsPerfect && BowWeaponView.HasPerfect;
    }

    /// <summary>
    /// Full charge is read from BowView's charge meter, while IsAttackCharged reads the melee
    /// WeaponView's meter.
    /// </summary>
    public override bool IsShootCharged()
    {
        return BowView != null && BowView.AttackCharge.IsMaxValue;
    }

    /// <summary>
    /// Adds to the base rule a requirement that the weapon view exists and currently flags a
    /// perfect attack as available.
    /// </summary>
    public override bool IsCanPerfectAttack()
    {
        return base.IsCanPerfectAttack() && WeaponView != null && WeaponView.IsPerfectAvailable.Value;
    }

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
    /// Builds every state, registers their transitions and sets Idle as the starting state.
    /// Constructor arguments given as lambdas are evaluated each time a state asks, so stat or
    /// input changes apply without rebuilding.
    /// </summary>
    public override void ConfigureStates()
    {
        IdleState = new IdleStatePlayer (
            this,
            target:()=>Vector2.zero, 
            audioClips                    : Array.Empty<AudioClip>(),
            id                                    : "Idle");

        MovementState = new MovementStatePlayer(
            this,
            fmodAudioData                                  : new FmodAudioData("Actors/Players/Walking",transform),
            audioStep                                      : () => audioStepMovementState,
            id                                             : "Walking");

        DashState = new DashStatePlayer
        (
            this,
            EffectManager,
            direction                           : () =>
            {
                // With no movement input, the dash uses the last facing direction; for example,
                // releasing the stick after walking right and pressing dash moves right.
                return PlayerInputManager.Movement.Value == Vector2.zero
                    ? PlayerInputManager.LastDirection.Value
                    : PlayerInputManager.Movement.Value;
            },
            isPreviousStateCharging             : () => StateMachine.previousState.Value is PrepareStatePlayer ||
                                                        StateMachine.previousState.Value is ShootStatePlayer ||
                                                        StateMachine.previousState.Value is ReturnStatePlayer,
            resetCharge                         : () =>
                                                  {
                                                      // Either view can be absent, so each is checked
                                                      // separately. Both the charge and the perfect flag
                                                      // are cleared so a dash never keeps a partial
                                                      // charge.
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
            force                               : forceDashState,
            duration                            : durationDashState,
            id                                  : "Dash",
            fmodAudioData                       : new FmodAudioData("Actors/Players/Dashing",transform)
        );

        // Movement speed while attacking is the base speed scaled by shootMoveSpeedModificator;
        // for example, speed 6 with modifier 0.5 gives 3.
        AttackState =
            new BowAttackStatePlayer(
                this, 
                arrowFactory                            : arrowFactory,
                speed                                   : () => StatsManager.Speed.Value *
                                                                playerStats.ShootData.shootMoveSpeedModificator,
                isAbleToShoot                           : () => StateMachine.nextState.Value is not DashStatePlayer,
                perfectTimingDuration                   : () => playerStats.ShootData.perfectTimingDuration,
                maxChargeDamageMultiplier               : () => playerStats.ShootData.maxChargeDamageMultiplier,
                perfectMultiplier                       : () => playerStats.ShootData.perfectMultiplier,
                id                                      : "Attack", 
                movementAnimationId                     : "AimWalking",
                idleAnimationId                         : "AimIdle"
            );

        ShootState = new ShootStatePlayer 
        (
            this,
            arrowPool                               : arrowFactory,
            moveSpeedGetter                         : () => StatsManager.Speed.Value *
                                                            playerStats.ShootData.shootMoveSpeedModificator,
            isCanChangeState                        : () => StateMachine.nextState.Value is not DashStatePlayer,
            getPerfectTimerDuration                 : () => playerStats.ShootData.perfectTimingDuration,
            getMaxChargeTimerDuration               : () => playerStats.ShootData.maxChargeDamageMultiplier,
            getPerfectDamageMultiplier              : () => playerStats.ShootData.perfectMultiplier,
            animationName                           : "Shoot",
            runAnimationName                        : "AimWalking",
            idleAnimationName                       : "AimIdle"
        );
       

        // No voice clip is supplied, only the hit sound.
        DamageState = new DamageState (
            this,
            hitAudioData                            : new FmodAudioData("Actors/Players/Hitting",transform),
            voiceAudioData                          : null,
            duration                                : durationDamageState,
            id                                      : "Damage");

        DeathState = new DeathStatePlayer (
            this,
            id                                      : "Death");

        AimState = new AimStatePlayer (
            this,
            speed                                   : () => StatsManager.Speed.Value * playerStats.ShootData.shootMoveSpeedModificator,
            id                                      : "Aim",
            movementAnimationId                     : "AimWalking",
            idleAnimationId                         : "AimIdle");

        AutoBowState = new AutoBowStatePlayer
        (
            this,
            arrowPool                               : autoBowArrowPool,
            splashPool                              : splashPool,
            speed                                   : () => StatsManager.Speed.Value * playerStats.ShootData.shootMoveSpeedModificator,
            id                                      : "AutoBowShoot",
            movementAnimationId                     : "AimWalking",
            idleAnimationId                         : "AimIdle"
        );

        PowerShotState = new PowerShotStatePlayer
        (
            this,
            arrowPool                               : powerShotArrowPool,
            id                                      : "PowerShot",
            movementAnimationId                     : "AimWalking",
            idleAnimationId                         : "AimIdle",
            chargeSound                             : new FmodAudioData("Actors/Players/Classes/Miner/ShootCharge", transform)
        );
        
        QueueUltimateState = new QueueUltimateStatePlayer
        (
            this,
            arrowFactory                            : arrowFactory,
            speed                                   : () => StatsManager.Speed.Value * playerStats.ShootData.shootMoveSpeedModificator,
            id                                      : "QueueUltimate",
            movementAnimationId                     : "AimWalking",
            idleAnimationId                         : "AimIdle"
        );
        
        AutoBowState = new AutoBowStatePlayer
        (
            this,
            arrowPool                               : autoBowArrowPool,
            splashPool                              : splashPool,
            speed                                   : () => StatsManager.Speed.Value * playerStats.ShootData.shootMoveSpeedModificator,
            id                                      : "AutoBowShoot",
            movementAnimationId                     : "AimWalking",
            idleAnimationId                         : "AimIdle"
        );
        
        ShotgunUltimateState = new ShotgunUltimateStatePlayer
        (
            this,
            arrowFactory                            : arrowFactory,
            speed                                   : () => StatsManager.Speed.Value * playerStats.ShootData.shootMoveSpeedModificator,
            id                                      : "ShotgunBowShoot",
            movementAnimationId                     : "AimWalking",
            idleAnimationId                         : "AimIdle"
        );

        // The base class uses these defaults for resets and damage handling; DamageStateDefault is
        // also what the damage-related predicates below test.
        StateDefault = IdleState;
        DamageStateDefault = DamageState;
        IdleStateDefault = IdleState;

        // Re-emits the states' shot events on this behaviour's subjects, so listeners subscribe to
        // the player instead of to individual state objects.
        ShootState.OnPerfectShoot.Subscribe(arrow => { OnPerfectShoot.OnNext(arrow); }).AddTo(this);
        ShootState.OnChargedShoot.Subscribe(arrow => { OnChargedShoot.OnNext(arrow); }).AddTo(this);
        AttackState.OnAltShoot.Subscribe(arrow => { OnAltShoot.OnNext(arrow); }).AddTo(this);
        ShootState.OnShoot.Subscribe(arrow => { OnShoot.OnNext(arrow); }).AddTo(this);

        // Do disables player input as soon as OnDied fires. Delay then waits 100 ms before
        // switching to DeathState, so no input-driven transition can run during that gap.
        OnDied.Do(_ => PlayerInputManager.SetActive(false)).Delay(TimeSpan.FromMilliseconds(100)).Subscribe(
            _ => { StateMachine.SetState(DeathState); }).AddTo(this);

        gameObject.OnTriggerEnter2DAsObservable()
            .Where(_ => IsCanPerfectBlock())
            .Where(_ => StateMachine?.currentState?.Value?.GetType() == typeof(ParryStatePlayer))
            .Select(x => x.GetComponentInParent<StateManager>())
            .Where(x => x != null)
            .Subscribe(effectManager =>
            {
                effectManager.Stun(transform, StatsManagerPlayer.StunForce.Value, StatsManagerPlayer.StunDuration.Value,
                    new[]
                    {
                        new FmodAudioData("SFX/ShieldBlock", transform),
                        new FmodAudioData("SFX/ShieldStun", transform)
                    },
                    playerStats.DefenceBreaking);
                OnCameraShake.OnNext((cameraShakeParams.Item1, cameraShakeParams.Item2));
            }).AddTo(this);

        // Dash needs the button held and enough stamina for DashState's cost; leaving a dash only
        // waits for it to stop performing.
        Func<bool> isCanDash = () =>
            PlayerInputManager.Dash.Value && IsChangingStaminaAllowed(DashState.StaminaCost);
        Func<bool> isNotDash = () => !DashState.IsPerforming;

        // Attack entry needs a primary BowWeaponView, the device-dependent attack input and enough
        // stamina for one shot.
        Func<bool> isCanAttack = () =>
            (bowWeaponView != null && IsAttackPressed() && IsChangingStaminaAllowed(playerStats.ShootData.shootStaminaCost));
        
        // Leaves Attack either when the input is released mid-attack, or as soon as charge is full
        // with an auto bow, even if the input is still held.
        Func<bool> isNotAttack = () =>
            (!IsAttackPressed() && AttackState.IsPerforming) ||
            (AttackState.IsMaxCharge && bowWeaponView != null && bowWeaponView.Bow.IsAuto);

        // Like isCanAttack but for the secondary bow view, which must also be the active inventory
        // equipment.
        Func<bool> isCanShoot = () =>
            (BowView != null &&
             IsShootPressed() && IsChangingStaminaAllowed(playerStats.ShootData.shootStaminaCost) &&
             Inventory.IsActive(BowView.Equipment));
        
        // Mirrors isNotAttack using ShootState and BowView: release ends the shot, and a full
        // charge with an auto bow ends it without release.
        Func<bool> isNotShoot = () =>
            (!IsShootPressed() && ShootState.IsPerforming) || 
            (ShootState.IsMaxCharge && BowView != null && BowView.Bow.IsAuto);

        // Damage ends only when the damage state is finished and the state before it was not a
        // prepare state.
        Func<bool> isNotDamage = () => !DamageStateDefault.IsPerforming && StateMachine.previousState.Value is not PrepareStatePlayer;

        // Each ultimate entry requires the matching ultimate prepared through Attack2, no attack
        // in progress and enough stamina; each exit requires the state to finish and Attack2 to be
        // released.
        Func<bool> isCanPreparingAutoBowShoot = () => IsPreparingAutoBow() && !AttackState.IsPerforming && IsChangingStaminaAllowed(AutoBowState.StaminaCost);

        Func<bool> isCanPreparingShotgunBowShoot = () => IsPreparingShotgunBow() && !AttackState.IsPerforming && IsChangingStaminaAllowed(ShotgunUltimateState.StaminaCost);
        Func<bool> isShotgunBowUltimate = () => !ShotgunUltimateState.IsPerforming && !PlayerInputManager.Attack2.Value;

        Func<bool> isCanPreparingQueueUltimateShoot = () => IsPreparingQueueUltimate() && !AttackState.IsPerforming && !QueueUltimateState.IsPerforming && IsChangingStaminaAllowed(AutoBowState.StaminaCost);

        Func<bool> isAutoBowUltimate = () => !AutoBowState.IsPerforming && !PlayerInputManager.Attack2.Value;

        Func<bool> isPreparingPowerShot = () => IsPreparingPowerShot() && !AttackState.IsPerforming && IsChangingStaminaAllowed(PowerShotState.StaminaCost);
        Func<bool> isPowerShotPerformed = () => !PowerShotState.IsPerforming && !PlayerInputManager.Attack2.Value;
        
        // The queue ultimate returns to Idle as soon as it stops performing, without waiting for
        // Attack2 to be released.
        Func<bool> isQueueUltimated = () => !QueueUltimateState.IsPerforming;

        // Idle and Movement swap purely on whether the movement vector is zero.
        AddTransition(IdleState, MovementState,
            () => PlayerInputManager.Movement.Value != Vector2.zero);
        AddTransition(MovementState, IdleState,
            () => PlayerInputManager.Movement.Value == Vector2.zero);

        AddTransition(IdleState,DashState,isCanDash);
        AddTransition(MovementState,DashState,isCanDash);
        AddTransition(DashState,IdleState,isNotDash);
        
        AddTransition(AimState,DashState,isCanDash);
        AddTransition(ShootState,DashState,isCanDash);
        
        // DamageState has three exits: to Aim while aiming, to Attack when an attack can start,
        // and to Idle once damage is over.
        AddTransition(DamageStateDefault, AimState,IsAiming);
        AddTransition(AimState, IdleState, () => !IsAiming());
        AddTransition(DamageStateDefault,IdleState, isNotDamage);
        AddTransition(DamageStateDefault,AttackState, isCanAttack);

        // ShootState is entered only from Idle or Movement, and it leaves to Idle or to Dash.
        AddTransition(MovementState,ShootState, isCanShoot);
        AddTransition(IdleState,ShootState,isCanShoot);
        AddTransition(ShootState,IdleState, isNotShoot);
        
        AddTransition(MovementState,AttackState, isCanAttack);
        AddTransition(IdleState,AttackState, isCanAttack);
        AddTransition(AttackState,IdleState,isNotAttack);

        // Each ultimate can start from Aim, Idle, Dash or Movement, so a dash can flow straight
        // into an ultimate.
        AddTransition(AimState,PowerShotState, isPreparingPowerShot);
        AddTransition(IdleState,PowerShotState, isPreparingPowerShot);
        AddTransition(DashState,PowerShotState, isPreparingPowerShot);
        AddTransition(MovementState,PowerShotState, isPreparingPowerShot);
        AddTransition(PowerShotState,IdleState, isPowerShotPerformed);
        
        AddTransition(AimState,QueueUltimateState, isCanPreparingQueueUltimateShoot);
        AddTransition(IdleState,QueueUltimateState,isCanPreparingQueueUltimateShoot);
        AddTransition(DashState,QueueUltimateState, isCanPreparingQueueUltimateShoot);
        AddTransition(MovementState,QueueUltimateState, isCanPreparingQueueUltimateShoot);
        AddTransition(QueueUltimateState,IdleState, isQueueUltimated);
        
        AddTransition(AimState,AutoBowState, isCanPreparingAutoBowShoot);
        AddTransition(IdleState,AutoBowState, isCanPreparingAutoBowShoot);
        AddTransition(DashState,AutoBowState, isCanPreparingAutoBowShoot);
        AddTransition(MovementState,AutoBowState, isCanPreparingAutoBowShoot);
        AddTransition(AutoBowState,IdleState, isAutoBowUltimate);
        
        AddTransition(AimState,ShotgunUltimateState, isCanPreparingShotgunBowShoot);
        AddTransition(IdleState,ShotgunUltimateState, isCanPreparingShotgunBowShoot);
        AddTransition(DashState,ShotgunUltimateState, isCanPreparingShotgunBowShoot);
        AddTransition(MovementState,ShotgunUltimateState, isCanPreparingShotgunBowShoot);
        AddTransition(ShotgunUltimateState,IdleState, isShotgunBowUltimate);

        // Set only after every transition is registered, so the first evaluation already sees the
        // full transition table.
        StateMachine.SetState(IdleState);
        
        // Maps each state change to whether the power shot is current. The first notification
        // lazily spawns the effect, and every notification shows or hides it to match.
        CurrentState.Select(x=>x.GetType() == typeof(PowerShotStatePlayer)).Subscribe(x =>
        {
            if (powerShootChargingVFXInstant == null)
            {
                powerShootChargingVFXInstant = Instantiate(powerShootChargingVFXGO);
                powerShootChargingVFXInstant.OnSpawned(powerShootChargingVFXPlace);
            }

            powerShootChargingVFXInstant.Show(x);
        }).AddTo(this);
    }

    /// <summary>
    /// On a gamepad the attack is bound to the aiming input; on other devices it uses the attack
    /// input. IsShootPressed is the exact mirror, so the two never read the same control on one
    /// device.
    /// </summary>
    private bool IsAttackPressed()
    {
        return PlayerInputManager.CurrentDeviceType.Value == global::PlayerInputManager.DeviceType.Gamepad
            ? PlayerInputManager.Aiming.Value
            : PlayerInputManager.Attack.Value;
    }

    private bool IsShootPressed()
    {
        return PlayerInputManager.CurrentDeviceType.Value == global::PlayerInputManager.DeviceType.Gamepad
            ? PlayerInputManager.Attack.Value
            : PlayerInputManager.Aiming.Value;
    }

    /// <summary>
    /// Aiming requires the base aim input or the attack input, plus an active bow, no damage in
    /// progress, and neither the queue nor the shotgun ultimate already shooting.
    /// </summary>
    public override bool IsAiming()
    {
        return (base.IsAiming() || PlayerInputManager.Attack.Value) 
             && BowView != null 
             && Inventory.IsActive(BowView.Equipment)
             && !DamageStateDefault.IsPerforming
             && !QueueUltimateState.IsStartShooting
             && !ShotgunUltimateState.IsStartShooting;
    }

    public override bool IsAimingAxe()
    {
        // Axe aiming additionally needs the equipped weapon's ultimate to be one of the two throw
        // types.
        var aiming = base.IsAimingAxe() 
            && WeaponView != null 
            && Inventory.IsActive(WeaponView.Equipment)
            && (UltimateManager.WeaponUltimate is ThrowUltimate || UltimateManager.WeaponUltimate is ReboundThrowUltimate)
            && !DamageStateDefault.IsPerforming;
        
        return aiming;
    }

    public override bool IsAimingBowUltimate()
    {
        // Passes only for the four bow ultimate types, with the bow view present and active and no
        // damage in progress.
        bool aiming = 
            base.IsAimingBowUltimate() 
            && BowView != null 
            && Inventory.IsActive(BowView.Equipment)
            && (UltimateManager.WeaponUltimate is AutoBowUltimate ||
                UltimateManager.WeaponUltimate is PowerShotUltimate ||
                UltimateManager.WeaponUltimate is ShotgunBowUltimate ||
                UltimateManager.WeaponUltimate is QueueBowUltimate) &&
            !DamageStateDefault.IsPerforming;

        return aiming;
    }

    /// <summary>
    /// The throw and hammer preparations are never entered by this character.
    /// </summary>
    public override bool IsPreparingThrow()
    {
        return false;
    }
    
    public override bool IsPreparingHummerUltimate()
    {
        return false;
    }
    
    /// <summary>
    /// The four preparation checks differ only in the ultimate type tested. Each needs a bow view,
    /// Attack2 held and an available ultimate, so at most one can be true at a time.
    /// </summary>
    public override bool IsPreparingAutoBow()
    {
        return BowView != null && PlayerInputManager.Attack2.Value &&
            UltimateManager.WeaponUltimate != null && UltimateManager.WeaponUltimate is AutoBowUltimate &&
            UltimateManager.IsAvailable;
    }
    
    public override bool IsPreparingPowerShot()
    {
        return BowView != null && PlayerInputManager.Attack2.Value &&
               UltimateManager.WeaponUltimate != null && UltimateManager.WeaponUltimate is PowerShotUltimate &&
               UltimateManager.IsAvailable;
    }
    
    public override bool IsPreparingQueueUltimate()
    {
        return BowView != null && PlayerInputManager.Attack2.Value &&
               UltimateManager.WeaponUltimate != null && UltimateManager.WeaponUltimate is QueueBowUltimate &&
               UltimateManager.IsAvailable;
    }
    
    public override bool IsPreparingShotgunBow()
    {
        return BowView != null && PlayerInputManager.Attack2.Value &&
               UltimateManager.WeaponUltimate != null && UltimateManager.WeaponUltimate is ShotgunBowUltimate &&
               UltimateManager.IsAvailable;
    }

    /// <summary>
    /// Emits a camera shake of (2, 0.2) on every call before delegating to the base, regardless of
    /// the damage response returned.
    /// </summary>
    public override DamageResponseData DealDamage(DamageData damageData)
    {
        OnCameraShake.OnNext((2, 0.2f));
        return base.DealDamage(damageData);
    }
}
