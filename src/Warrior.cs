/*
 * Drives a player character through a state machine, including a jump attack. Init stores the
 * injected factories and stats. ConfigureStates then builds every state, each given lambdas that
 * read input, stats and weapon views when called, so the values stay current. It also wires guard
 * predicates into transitions and ties event subscriptions to this component through AddTo(this).
 * The overridden query methods answer whether aiming, ultimates, health changes or state changes
 * are currently possible, with JumpState blocking both health and state changes.
 */
using DG.Tweening;
using Factories;
using System;
using System.Linq;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using Zenject;
using ScrObj.PlayerEquipments.DamagingEquipments;
using ScrObj.PlayerEquipments.DamagingEquipments.ShootLogic;
using States;
using static BowView;

public class Warrior : PlayerStateBehaviour
{
    /// <summary>
    /// The graphics and shadow transforms are handed to JumpState, which is given control of the
    /// body visuals during a jump.
    /// </summary>
    [SerializeField] private Transform gfx;
    [SerializeField] private Transform shadow;
    [SerializeField] private Sprite idleSprite;

    /// <summary>
    /// The jump distance range is passed to PrepareJumpState.
    /// </summary>
    [SerializeField] private float minJumpDistance;
    [SerializeField] private float maxJumpDistance;
    [SerializeField] private JumpProjectileLogic jumpLogic;
    [SerializeField] private float durationDamageState = 0.2f;
    [SerializeField] private float audioStepReturnState = 0.45f;
    [SerializeField] private int forceDashState = 25;
    [SerializeField] private float durationDashState = 0.25f;
    [SerializeField] private float audioStepMovementState = 0.45f;
    /// <summary>
    /// The height and scale factors for the jump arc, together with flyDuration, go to JumpState as
    /// its upNess, scaling and duration arguments.
    /// </summary>
    [SerializeField] private float upNessJump = 1.3f;
    [SerializeField] private float scalingJump = 1f;
    [SerializeField] private float flyDuration = 0.6f;
    /// <summary>
    /// Not serialized, so the 0.3 second immunity after landing can only be changed here in code.
    /// </summary>
    private float afterJumpImmunityTime = 0.3f;

    private ScrObj.PlayerStats playerStats;
    private Projectiles.RotatedProjectile.RotatedProjectile.Factory rotatedProjectileFactory;
    private JumpProjectile.Factory jumpProjectileFactory;

    public IdleStatePlayer IdleState { get; private set; }
    public JumpStatePlayer JumpState { get; private set; }
    public States.Player.AimStatePlayer AimState { get; private set; }
    public MovementStatePlayer MovementState { get; private set; }
    public DashStatePlayer DashState { get; private set; }
    public PrepareStatePlayer PrepareState { get; private set; }
    public AttackStatePlayer AttackState { get; private set; }
    public AttackStatePlayer AttackStateFromShield { get; private set; }
    public ReturnStatePlayer ReturnState { get; private set; }
    public DamageState DamageState { get; private set; }
    public DeathStatePlayer DeathState { get; private set; }
    public RotateStatePlayer RotateState { get; private set; }
    public PrepareJumpStatePlayer PrepareJumpState { get; private set; }

    public Custom.Values.ModifiableValue Radius;
    public Custom.Values.ModifiableValue StunDuration;

    /// <summary>
    /// The factory fields are passed by reference when the states are constructed. If Init has not
    /// run before ConfigureStates, JumpState and RotateState keep null factories.
    /// </summary>
    [Inject]
    private void Init(
        Projectiles.AxeProjectile.AxeProjectile.Factory axeProjectileFactory,
        Projectiles.RotatedProjectile.RotatedProjectile.Factory rotatedProjectileFactory,
        JumpProjectile.Factory jumpProjectileFactory,
        ScrObj.PlayerStats playerStats)
    {
        this.jumpProjectileFactory = jumpProjectileFactory;
        this.playerStats = playerStats;
        this.rotatedProjectileFactory = rotatedProjectileFactory;
        // Requires jumpLogic to be assigned in the inspector. Radius and StunDuration start from
        // its values and are wrapped so they can be modified later.
        Radius = new Custom.Values.ModifiableValue(jumpLogic.Radius);
        StunDuration = new Custom.Values.ModifiableValue(jumpLogic.StunDuration);
    }

    protected override void Awake()
    {
        base.Awake();
        // The true argument includes inactive children. The array must exist before
        // ConfigureStates, because JumpState, AttackState and ReturnState receive it directly.
        BodyDirectionalTransforms = GetComponentsInChildren<DirectionalTransform>(true).ToArray();
    }

    protected override void Start()
    {
        base.Start();
        // Recomputes the input direction every 10 ms. AddTo(this) disposes the timer together with
        // this component.
        Observable.Interval(TimeSpan.FromSeconds(0.01f)).Subscribe(_ => TargetManager.CalculateInputDirection()).AddTo(this);
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        // Forces Idle and the idle sprite so a re-enabled character does not resume a
        // half-finished state.
        ChangeState(IdleState);
        SpriteRenderer.sprite = idleSprite;
    }

    public override void ConfigureStates()
    {
        IdleState = new IdleStatePlayer(
            this,
            () => Vector2.zero,
            new AudioClip[0],
            id: "Idle");

        // The speed lambda is evaluated on each call, so a change to Speed or
        // shootMoveSpeedModificator takes effect without rebuilding the state.
        PrepareJumpState = new PrepareJumpStatePlayer(
            this,
            minJumpDistance,
            maxJumpDistance,
            () => StatsManager.Speed.Value * playerStats.ShootData.shootMoveSpeedModificator,
            id: "PrepareJump",
            movementAnimationId: "AimWalking",
            idleAnimationId: "AimIdle"
            );

        JumpState = new JumpStatePlayer(
            this,
            gfx,
            shadow,
            flyDuration,
            () => PrepareJumpState.Direction,
            jumpProjectileFactory,
            upNess: upNessJump,
            scaling: scalingJump,
            bodyDirectionalTransforms: BodyDirectionalTransforms,
            id: "Jump");

        MovementState = new MovementStatePlayer(
            this,
            new Models.FmodAudioData("Actors/Players/Walking", transform),
            () => audioStepMovementState,
            id: "Walking"
        );

        // The direction falls back to LastDirection when the stick is centred. For example, with
        // Movement at (0,0) and LastDirection at (1,0), the dash goes right.
        DashState = new DashStatePlayer(
            this,
            EffectManager,
            () => PlayerInputManager.Movement.Value == Vector2.zero ?
                            PlayerInputManager.LastDirection.Value :
                            PlayerInputManager.Movement.Value,
            () => StateMachine.previousState.Value is PrepareStatePlayer ||
                  StateMachine.previousState.Value is ShootStatePlayer ||
                  StateMachine.previousState.Value is ReturnStatePlayer,
            () =>
            {
                    if(WeaponView != null) { WeaponView.AttackCharge.Reset(); WeaponView.IsPerfectAvailable.Value = false; }
                    if(BowView != null) { BowView.AttackCharge.Reset(); BowView.IsPerfectAvailable.Value = false; }
            },
            forceDashState,
            duration: durationDashState,
            id: "Dash",
            fmodAudioData: new Models.FmodAudioData("Actors/Players/Dashing", transform)
            );

        PrepareState = new PrepareStatePlayer(
            this,
            null,
            () => playerStats.AttackData.maxChargeDamageMultiplier,
            () => playerStats.AttackData.perfectTimingDuration,
            () => playerStats.AttackData.perfectMultiplier,
            id: "Prepare",
            speed: () => StatsManager.Speed.Value * playerStats.ShootData.shootMoveSpeedModificator,
            movementAnimationId: "AimWalking"
            );

        // AttackState and AttackStateFromShield share the same weapon view source and differ in
        // animation ids, audio and stamina cost.
        AttackState = new AttackStatePlayer(
            this,
            BodyDirectionalTransforms,
            () => StatsManagerPlayer.AttackStaminaCost.Value,
            () => PrepareState.CurrentWeaponView,
            new Models.FmodAudioData("Actors/Players/AttackHeavy", transform),
            "Attack",
            null,
            false,
            0f,
            5f
            );

        AttackStateFromShield = new AttackStatePlayer(
            this,
            BodyDirectionalTransforms,
            () => StatsManagerPlayer.AttackStaminaCost.Value * StatsManagerPlayer.AttackFromShieldStaminaMultiplier.Value,
            () => PrepareState.CurrentWeaponView,
            new Models.FmodAudioData("Actors/Players/AttackShort", transform),
            "Attack2",
            "Attack",
            false,
            0f,
            6f
            );

        // Return movement reuses the direction of the last AttackState, so the character comes
        // back along the line it attacked on.
        ReturnState = new ReturnStatePlayer(
            this,
            BodyDirectionalTransforms,
            () => AttackState.Direction,
            new Models.FmodAudioData("Actors/Players/Walking", transform),
            () => audioStepReturnState,
            () => PrepareState.CurrentWeaponView,
            id: "Return",
            animatorIdleId: "Idle",
            animatorMovementId: "Walking"
            );

        DamageState = new DamageState(
            this,
            new Models.FmodAudioData("Actors/Players/Hitting", transform),
            voiceAudioData: null,
            duration: durationDamageState,
            id: "Damage"
            );

        DeathState = new DeathStatePlayer(
            this,
            id: "Death"
            );

        AimState = new States.Player.AimStatePlayer(
                this,
                () => StatsManager.Speed.Value * playerStats.ShootData.shootMoveSpeedModificator,
                id: "Aim",
                movementAnimationId: "AimWalking",
                idleAnimationId: "AimIdle"
            );

        RotateState = new RotateStatePlayer(
            this,
            rotatedProjectileFactory,
            () => playerStats.ShootData.shootStaminaCost,
            () => StatsManager.Speed.Value * playerStats.ShootData.shootMoveSpeedModificator,
            id: "Attack3",
            movementAnimationId: "AimWalking",
            idleAnimatorId: "AimIdle"
        );

        // The defaults let the base class fall back to these states for generic idle and damage
        // handling.
        StateDefault = IdleState;
        DamageStateDefault = DamageState;
        IdleStateDefault = IdleState;

        // Jump projectiles are re-published on this character's OnShoot stream, so listeners need
        // not know about JumpState.
        JumpState.OnShoot.Subscribe((Projectiles.Projectile arrow) =>
        {
            OnShoot.OnNext(arrow);
        }).AddTo(this);

        // Death is entered 100 ms after OnDied is raised.
        OnDied.Delay(TimeSpan.FromMilliseconds(100)).Subscribe(_ =>
        {
            StateMachine.SetState(DeathState);
        }).AddTo(this);

        // An interrupted attack runs ReturnState's enter and exit back to back without making it
        // the current state, then resets the weapon direction.
        AttackState.OnInterrupted.Subscribe(_ =>
        {
            ReturnState.OnEnter();
            ReturnState.OnExit();
            if (WeaponView != null)
            {
                WeaponView.ResetDirection();
            }
        }).AddTo(this);

        // Trigger hits stun the other actor only while a perfect block is possible and the current
        // state's exact type is ParryStatePlayer. A subclass of ParryStatePlayer does not match
        // the GetType comparison, and a null state machine makes the check false.
        gameObject
            .OnTriggerEnter2DAsObservable()
            .Where(_ => IsCanPerfectBlock())
            .Where(_ => StateMachine?.currentState?.Value?.GetType() == typeof(ParryStatePlayer))
            .Select(x => x.GetComponentInParent<StateManager>())
            .Where(x => x != null)
            .Subscribe(
                effectManager =>
                {
                    effectManager.Stun(transform,
                        StatsManagerPlayer.StunForce.Value,
                        StatsManagerPlayer.StunDuration.Value,
                        new Models.FmodAudioData[] {
                            new Models.FmodAudioData("SFX/ShieldBlock", transform),
                            new Models.FmodAudioData("SFX/ShieldStun", transform)
                        },
                        playerStats.DefenceBreaking
                    );

                    // Reuses the stored shake parameters from cameraShakeParams.
                    OnCameraShake.OnNext((cameraShakeParams.Item1, cameraShakeParams.Item2));
                }
            )
            .AddTo(this);

        // Each local function returns a new delegate. The transitions store these delegates, and
        // they read input and state only when evaluated.
        Func<bool> isMoving() => () => PlayerInputManager.Movement.Value != Vector2.zero;
        Func<bool> isNotMoving() => () => PlayerInputManager.Movement.Value == Vector2.zero;
        Func<bool> isDashing() => () => PlayerInputManager.Dash.Value && IsChangingStaminaAllowed(DashState.StaminaCost);
        Func<bool> isNotDashing() => () => !DashState.IsPerforming;
        // Charging a melee attack is refused while Attack2 is held, while an attack is in
        // progress, while aiming, or when stamina cannot cover AttackState's cost.
        Func<bool> isPreparing() => () => WeaponView != null && PlayerInputManager.Attack.Value && !PlayerInputManager.Attack2.Value && !AttackState.IsPerforming && IsChangingStaminaAllowed(AttackState.StaminaCost()) && !IsAiming();
        Func<bool> isRestorePreparing() => () => !DamageStateDefault.IsPerforming && StateMachine.previousState.Value is PrepareStatePlayer;
        // The attack fires on releasing Attack, and only once PrepareState has charged and the
        // weapon view is active.
        Func<bool> isAttacking() => () => WeaponView != null && !PlayerInputManager.Attack.Value && WeaponView.isActiveAndEnabled && PrepareState.HasCharged;
        Func<bool> isReturningFromAttack() => () => !AttackState.IsPerforming;
        Func<bool> isReturned() => () => !ReturnState.IsPerforming;
        // isNotDamaging and isRestorePreparing split on the previous state. A hit taken while
        // preparing returns to PrepareState, and any other hit returns to Idle.
        Func<bool> isNotDamaging() => () => !DamageStateDefault.IsPerforming && !(StateMachine.previousState.Value is PrepareStatePlayer);
        Func<bool> isRotating() => () => WeaponView != null && PlayerInputManager.Attack2.Value && UltimateManager.WeaponUltimate != null && UltimateManager.WeaponUltimate is RotateUltimate && UltimateManager.IsAvailable && !ArtifactManager.ActionableInProgress.Value && IsChangingStaminaAllowed(RotateState.StaminaCost);
        Func<bool> isNotRotating() => () => !RotateState.IsPerforming;
        // Aiming the jump needs a bow view, the aim input and enough stamina for the shoot cost.
        Func<bool> isPreparingJump() => () => BowView != null && inputAiming()() && IsChangingStaminaAllowed(playerStats.ShootData.shootStaminaCost);
        // Releasing aim launches the jump only at maximum charge, so an earlier release does not
        // leave PrepareJumpState through this transition.
        Func<bool> isNotPreparingJump() => () => !inputAiming()() && PrepareJumpState.IsMaxCharge && BowView != null;
        // Landing returns to Idle once the jump has finished and PrepareJumpState reports a
        // charge, provided there is no weapon view or it is active.
        Func<bool> isNotJumping() => () => (WeaponView == null || WeaponView.isActiveAndEnabled) && !JumpState.IsPerforming && PrepareJumpState.IsCharged;

        // Each entry is a from-state, a to-state and a guard. Dash is reachable from most states,
        // and Prepare, PrepareJump and Rotate are entered from Idle, Movement, Dash or Return.
        AddTransition(IdleState, MovementState, isMoving());
        AddTransition(MovementState, IdleState, isNotMoving());
        AddTransition(IdleState, DashState, isDashing());
        AddTransition(MovementState, DashState, isDashing());
        AddTransition(AttackState, DashState, isDashing());
        AddTransition(AttackStateFromShield, DashState, isDashing());
        AddTransition(PrepareJumpState, DashState, isDashing());
        AddTransition(DashState, IdleState, isNotDashing());
        AddTransition(IdleState, PrepareState, isPreparing());
        AddTransition(DashState, PrepareState, isPreparing());
        AddTransition(MovementState, PrepareState, isPreparing());
        AddTransition(ReturnState, PrepareState, isPreparing());
        AddTransition(PrepareState, AttackState, isAttacking());
        AddTransition(PrepareState, DashState, isDashing());
        AddTransition(ReturnState, DashState, isDashing());
        AddTransition(ReturnState, IdleState, isReturned());
        AddTransition(AttackState, ReturnState, isReturningFromAttack());
        AddTransition(DashState, PrepareJumpState, isPreparingJump());
        AddTransition(MovementState, PrepareJumpState, isPreparingJump());
        AddTransition(IdleState, PrepareJumpState, isPreparingJump());
        AddTransition(ReturnState, PrepareJumpState, isPreparingJump());
        AddTransition(PrepareJumpState, JumpState, isNotPreparingJump());
        AddTransition(JumpState, IdleState, isNotJumping());
        AddTransition(IdleState, RotateState, isRotating());
        AddTransition(DashState, RotateState, isRotating());
        AddTransition(MovementState, RotateState, isRotating());
        AddTransition(ReturnState, RotateState, isRotating());
        AddTransition(RotateState, IdleState, isNotRotating());

        // The three exits from the damage state reuse the same guards as the normal flow.
        AddTransition(DamageStateDefault, PrepareState, isRestorePreparing());
        AddTransition(DamageStateDefault, IdleState, isNotDamaging());
        AddTransition(DamageStateDefault, PrepareJumpState, isPreparingJump());

        // The machine starts in Idle once all states and transitions exist.
        StateMachine.SetState(IdleState);

        // The character is immune for the whole jump and for afterJumpImmunityTime after it. A
        // jump exiting at time t stays immune until t + 0.3 s.
        JumpState.OnEnterState.Subscribe(_ => DamageImmunity = true).AddTo(this);
        JumpState.OnExitState.Delay(TimeSpan.FromSeconds(afterJumpImmunityTime)).Subscribe(_ => DamageImmunity = false).AddTo(this);
    }

    /// <summary>
    /// Gamepads aim with AltAttack, while other devices use the Aiming input.
    /// </summary>
    private Func<bool> inputAiming() => () => PlayerInputManager.CurrentDeviceType.Value == global::PlayerInputManager.DeviceType.Gamepad ? PlayerInputManager.AltAttack.Value : PlayerInputManager.Aiming.Value;

    public override bool IsAiming()
    {
        // && binds tighter than ||, so the aim input alone returns true even when the base check,
        // the bow view or the jump test fails.
        return base.IsAiming() && BowView != null && PrepareJumpState.IsAbileToJump() && !DamageStateDefault.IsPerforming || inputAiming()();
    }

    public override bool IsAimingAxe()
    {
        // Axe aiming requires an equipped, active weapon and a ThrowUltimate.
        return base.IsAimingAxe() && WeaponView != null && Inventory.IsActive(WeaponView.Equipment) && UltimateManager.WeaponUltimate is ThrowUltimate && !DamageStateDefault.IsPerforming;
    }

    public override bool IsAimingBowUltimate()
    {
        // Bow ultimate aiming requires an active bow and one of the four bow ultimate types.
        if (base.IsAimingBowUltimate() && BowView != null && Inventory.IsActive(BowView.Equipment))
        {
            return (UltimateManager.WeaponUltimate is AutoBowUltimate || UltimateManager.WeaponUltimate is PowerShotUltimate || UltimateManager.WeaponUltimate is ShotgunBowUltimate || UltimateManager.WeaponUltimate is QueueBowUltimate) && !DamageStateDefault.IsPerforming;
        }

        return false;
    }

    public override bool IsChangingHealthAllowed(float value)
    {
        // Health cannot change while the rotate ultimate is spinning, while there is no current
        // state, or during JumpState.
        return base.IsChangingHealthAllowed(value) &&
                   !(WeaponView != null && UltimateManager.WeaponUltimate is RotateUltimate && RotateState.IsPerforming) &&
                   CurrentState.Value != null && CurrentState.Value != JumpState;
    }

    protected override bool IsChangeStateAllowed(State state)
    {
        // While jumping or with no current state, every requested state change is refused, so the
        // jump runs to completion.
        return base.IsChangeStateAllowed(state) &&
            CurrentState.Value != null &&
            CurrentState.Value != JumpState;
    }

    public override bool IsPreparingThrow()
    {
        // Like the other IsPreparing checks, this needs Attack2 held, the matching ultimate type
        // and the ultimate available. Bow ultimates check BowView and melee ultimates check
        // WeaponView.
        return WeaponView != null && PlayerInputManager.Attack2.Value && UltimateManager.WeaponUltimate is ReboundThrowUltimate && UltimateManager.IsAvailable;
    }

    public override bool IsPreparingAutoBow()
    {
        return BowView != null && PlayerInputManager.Attack2.Value && UltimateManager.WeaponUltimate != null && UltimateManager.WeaponUltimate is AutoBowUltimate && UltimateManager.IsAvailable;
    }

    public override bool IsPreparingHummerUltimate()
    {
        return WeaponView != null && PlayerInputManager.Attack2.Value && UltimateManager.WeaponUltimate != null && UltimateManager.WeaponUltimate is HummerUltimate && UltimateManager.IsAvailable;
    }

    public override bool IsPreparingPowerShot()
    {
        return BowView != null && PlayerInputManager.Attack2.Value && UltimateManager.WeaponUltimate != null && UltimateManager.WeaponUltimate is PowerShotUltimate && UltimateManager.IsAvailable;
    }

    public override bool IsPreparingQueueUltimate()
    {
        return BowView != null && PlayerInputManager.Attack2.Value && UltimateManager.WeaponUltimate != null && UltimateManager.WeaponUltimate is QueueBowUltimate && UltimateManager.IsAvailable;
    }

    public override bool IsPreparingShotgunBow()
    {
        return BowView != null && PlayerInputManager.Attack2.Value && UltimateManager.WeaponUltimate != null && UltimateManager.WeaponUltimate is ShotgunBowUltimate && UltimateManager.IsAvailable;
    }

    public override bool IsShootCharged()
    {
        // Shots never wait on a charge for this character.
        return true;
    }

    public override bool IsCanPerfectAttack()
    {
        return base.IsCanPerfectAttack() && WeaponView != null && WeaponView.IsPerfectAvailable.Value;
    }

    public override bool IsAttackCharged()
    {
        // Without a weapon view, the attack is never reported as charged.
        return WeaponView != null && WeaponView.AttackCharge.IsMaxValue == true;
    }

    public override DamageResponseData DealDamage(DamageData damageData)
    {
        // The shake with values 2 and 0.2 is sent before the base call, so it fires whatever
        // damage result is returned.
        OnCameraShake.OnNext((2f, 0.2f));
        return base.DealDamage(damageData);
    }

    public override void SetIdle()
    {
        // Goes through ChangeState, as OnDisable does.
        ChangeState(IdleState);
    }
}
