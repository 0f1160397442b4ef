/*
 * Drives a bow-and-mine player character: a state machine moves between idle, walking, dash,
 * primary bow attack, mine placement, damage, death and four bow-ultimate states, using input
 * predicates registered as transitions. Alongside it runs a recharging mine counter: every frame
 * while the count is below its maximum, cooldown progress is published, and once a full interval
 * has passed one charge is added. The count, its cooldown and a glow signal are exposed through
 * ISecondaryCooldownable for the secondary-weapon UI. ConfigureStates reads the factories and
 * pools stored by the injected Init, so injection has to happen before it runs.
 */
using System;
using Custom.Values;
using DamageNumbersPro;
using DG.Tweening;
using FMODUnity;
using Models;
using Projectiles.Arrows;
using SolidUtilities.Extensions;
using States.Player;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using Zenject;
using State = InsaneScatterbrain.States.State;
using ScrObj.PlayerEquipments.DamagingEquipments;
using ScrObj.PlayerEquipments.DamagingEquipments.ShootLogic;
using States;

/// <summary>
/// Implements ISecondaryCooldownable by treating the mine stack as the secondary weapon; the region
/// at the end maps the interface onto the fields set up in Init.
/// </summary>
public class Miner : PlayerStateBehaviour, ISecondaryCooldownable, ICooldownable
{
    [SerializeField] private Sprite idleSprite;
    /// <summary>
    /// Passed as the duration argument of the DamageState built in ConfigureStates.
    /// </summary>
    [SerializeField] private float durationDamageState = 0.2f;
    [SerializeField] private PowerShootChargingVFX powerShootChargingVFXGO;
    [SerializeField] private Transform powerShootChargingVFXPlace;
    /// <summary>
    /// Read through a lambda by MovementState, so a change made in the inspector at runtime takes
    /// effect on the next read.
    /// </summary>
    [SerializeField] private float audioStepMovementState = 0.45f;
    [SerializeField] private float audioStepReturnState = 0.45f;
    /// <summary>
    /// Force and duration handed to the DashStatePlayer constructor.
    /// </summary>
    [SerializeField] private int forceDashState = 25;
    [SerializeField] private float durationDashState = 0.25f;

    /// <summary>
    /// Supplies the starting mine diameter, the maximum mine count and the recharge interval.
    /// </summary>
    [SerializeField] private MineLogic mineLogic;

    /// <summary>
    /// Fires when the mine count rises to exactly 1 or to its maximum; if the maximum is 1, both
    /// checks match and it fires twice for that one change.
    /// </summary>
    private readonly Subject<Unit> secondaryShowGlow = new Subject<Unit>();

    private Projectiles.Projectile.Factory arrowFactory;
    private MineTrap.Factory mineFactory;
    private AutoBowArrow.Pool autoBowArrowPool;
    private SplashRadius.Pool splashPool;
    private Projectiles.Arrows.PowerShotArrow.Pool powerShotArrowPool;
    private ScrObj.PlayerStats playerStats;

    /// <summary>
    /// Created lazily the first time CurrentState emits in ConfigureStates, then reused for every
    /// later show or hide.
    /// </summary>
    private PowerShootChargingVFX powerShootChargingVFXInstant;
    public ModifiableValue Diameter;
    public MineStatePlayer MineState { get; private set; }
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

    public Custom.Values.ModifiableValue StunDuration;
    public Custom.Values.ModifiableValue MagnetDiameter;
    public Custom.Values.RechargableValue MineCount;
    /// <summary>
    /// Recharge progress for the UI, starting at 1. Each frame it is |now - (lastRechargeTime +
    /// interval)| / interval; with interval 4, last recharge at 10 and now 11 it is |11 - 14| / 4 =
    /// 0.75, falling toward 0 as the next charge approaches.
    /// </summary>
    ReactiveProperty<float> cooldown;
    /// <summary>
    /// Mirrors MineCount; it is notified on every change, even when the value is unchanged.
    /// </summary>
    ReactiveProperty<float> charges;
    /// <summary>
    /// Read from mineLogic on each access, so the recharge loop picks up the current value every
    /// frame.
    /// </summary>
    float interval => mineLogic.Interval;
    /// <summary>
    /// Time of the last added charge, or of the moment the count dropped from full; it is the base
    /// for both the cooldown value and the recharge check.
    /// </summary>
    private float lastRechargeTime;

    /// <summary>
    /// Primary weapon view cast to BowWeaponView; null when the primary weapon is not a bow view,
    /// which is why every predicate that uses it checks for null first.
    /// </summary>
    private BowWeaponView bowWeaponView => Inventory.PrimaryWeaponView.Value as BowWeaponView;

    /// <summary>
    /// Stores the injected factories and pools, then calls Init(this). Because MineCount is still
    /// null at that point, Init(this) creates Diameter, StunDuration, MagnetDiameter and cooldown
    /// again.
    /// </summary>
    [Inject]
    void Init(
        Projectiles.Projectile.Factory arrowFactory,
        MineTrap.Factory mineFactory,
        AutoBowArrow.Pool autoBowArrowPool,
        Projectiles.Arrows.PowerShotArrow.Pool powerShotArrowPool,
        SplashRadius.Pool splashPool,
        ScrObj.PlayerStats playerStats
    )
    {

        this.arrowFactory = arrowFactory;
        this.mineFactory = mineFactory;
        this.autoBowArrowPool = autoBowArrowPool;
        this.powerShotArrowPool = powerShotArrowPool;
        this.splashPool = splashPool;
        this.playerStats = playerStats;

        Diameter = new ModifiableValue(mineLogic.Diameter);
        StunDuration = new ModifiableValue(0);
        MagnetDiameter = new ModifiableValue(0);
        cooldown = new ReactiveProperty<float>(1);
        Init(this);
    }
    public void Init(PlayerStateBehaviour player)
    {
        // MineCount doubles as the "already initialised" flag, so repeat calls do not subscribe
        // the update streams a second time.
        if (MineCount != null)
            return;
        Diameter = new ModifiableValue(mineLogic.Diameter);
        StunDuration = new ModifiableValue(0);
        MagnetDiameter = new ModifiableValue(0);
        // Starts full: both the current value and the maximum are mineLogic.MaxMineCount.
        MineCount = new RechargableValue(
            mineLogic.MaxMineCount,
            mineLogic.MaxMineCount,
            IsChangingMaxCooldownAllowed,
            IsChangingCooldownAllowed,
            IsModifiersChangingAllowed
        );
        cooldown = new ReactiveProperty<float>(1);
        charges = new ReactiveProperty<float>(MineCount.Value);

        // Recharge loop, tied to this component's lifetime by AddTo. The Do runs before the time
        // check so cooldown is refreshed on every frame the stack is not full, not only on the
        // frame a charge is added.
        Observable.EveryUpdate()
            .Where(_ => !MineCount.IsMaxValue)
            .Do(_ => cooldown.Value = Mathf.Abs(Time.time - (lastRechargeTime + interval)) / interval)
            .Where(_ => Time.time > lastRechargeTime + interval)
            .Subscribe(_ =>
            {
                // The timer is reset before ChangeAt(1, true) is applied, so the next charge needs
                // another full interval.
                lastRechargeTime = Time.time;
                MineCount.ChangeAt(1, true);
            })
            .AddTo(this);


        // Pairwise compares each change with the one before it and yields true when the previous
        // value equalled the maximum. This starts the timer when the first mine leaves a full
        // stack. Example: full at 3, a mine placed at t = 20 sets lastRechargeTime to 20, so the
        // first charge comes at 20 + interval rather than at once from an old timestamp.
        MineCount.ObservableValue.Pairwise((previous, current) =>
                Math.Abs(previous - MineCount.MaxValue.Value) < Mathf.Epsilon)
            .Where(x => x)
            .Subscribe(_ =>
            {
                lastRechargeTime = Time.time;
            })
            .AddTo(this);
        // Only increases are considered, so placing a mine never triggers the glow.
        MineCount.ObservableValue.Pairwise().Where(x => x.Previous < x.Current).Subscribe(x =>
        {
            // Reaching exactly 1 means the stack has come back from empty and a mine can be placed
            // again.
            if (Math.Abs(x.Current - 1) < Mathf.Epsilon)
            {
                secondaryShowGlow.OnNext(Unit.Default);
            }

            if (Math.Abs(x.Current - MineCount.MaxValue.Value) < Mathf.Epsilon)
            {
                secondaryShowGlow.OnNext(Unit.Default);
            }
        }).AddTo(this);

        // Force-notify keeps charges subscribers in step even when MineCount reports a value equal
        // to the last one.
        MineCount.ObservableValue.Subscribe(x => charges.SetValueAndForceNotify(x)).AddTo(this);
    }

    protected override void Start()
    {
        base.Start();

        // Recomputes the input direction every 10 ms on a timer, independent of frame rate; AddTo
        // stops it when the component is destroyed.
        Observable.Interval(TimeSpan.FromMilliseconds(10))
            .Subscribe(_ => { TargetManager.CalculateInputDirection(); })
            .AddTo(this);
    }

    /// <summary>
    /// Forces Idle and the idle sprite on disable, so that re-enabling does not resume an attack or
    /// dash animation part-way.
    /// </summary>
    protected override void OnDisable()
    {
        base.OnDisable();

        ChangeState(IdleState);
        SpriteRenderer.sprite = idleSprite;
    }

    /// <summary>
    /// These checks use the BowWeaponView member from the base class, not the local bowWeaponView
    /// cast; each one is false when that view is null.
    /// </summary>
    public override bool IsCanPerfectShoot() => BowWeaponView != null && AttackState.PerfectTimer.IsPerfect && BowWeaponView.HasPerfect;

    public override bool IsShootCharged() => BowWeaponView != null && BowWeaponView.AttackCharge.IsMaxValue;

    public override bool IsCanPerfectAttack() =>
        base.IsCanPerfectAttack() && BowWeaponView != null && BowWeaponView.IsPerfectAvailable.Value;


    public override bool IsAttackCharged() => BowWeaponView != null && BowWeaponView.AttackCharge.IsMaxValue;


    /// <summary>
    /// This class always answers false; callers of IsCanPerfectBlock, including the trigger filter
    /// in ConfigureStates, see no perfect block.
    /// </summary>
    public override bool IsCanPerfectBlock() => false;

    public override void SetIdle()
    {
        ChangeState(IdleState);
    }

    /// <summary>
    /// Builds every state, forwards state events, registers transitions and finally enters Idle.
    /// Speed and stat values are passed as lambdas so they are read when used, not frozen at
    /// construction.
    /// </summary>
    public override void ConfigureStates()
    {
        IdleState = new IdleStatePlayer(this, () => Vector2.zero, new AudioClip[]
        {
        }, "Idle");

        MovementState = new MovementStatePlayer(this, new FmodAudioData("Actors/Players/Walking", transform),
            () => audioStepMovementState, "Walking");

        // The dash direction falls back to the last input direction when the stick or keys are
        // idle, so a dash from standstill still has a heading.
        DashState = new DashStatePlayer(
            this,
            EffectManager,
            () => PlayerInputManager.Movement.Value == Vector2.zero
                ? PlayerInputManager.LastDirection.Value
                : PlayerInputManager.Movement.Value,
            () => StateMachine.previousState.Value is PrepareStatePlayer ||
                  StateMachine.previousState.Value is ShootStatePlayer ||
                  StateMachine.previousState.Value is ReturnStatePlayer,
            () =>
            {
                // On dash, charge and perfect-timing flags are reset on both weapon views, so a
                // charged shot cannot carry over through a dash.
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
            new FmodAudioData("Actors/Players/Dashing", transform)
        );

        // While attacking, movement speed is the player's speed multiplied by
        // shootMoveSpeedModificator. Example: speed 5 with modifier 0.5 gives 2.5.
        AttackState = new BowAttackStatePlayer(this,
            arrowFactory,
            () => StatsManager.Speed.Value * playerStats.ShootData.shootMoveSpeedModificator,
            () => !(StateMachine.nextState.Value is DashStatePlayer),
            () => playerStats.ShootData.perfectTimingDuration,
            () => playerStats.ShootData.maxChargeDamageMultiplier,
            () => playerStats.ShootData.perfectMultiplier,
            "Attack", "AimWalking", "AimIdle");

        // Mine placement reuses the aim-walking and aim-idle animations and the same slowed speed
        // as the bow attack.
        MineState = new MineStatePlayer(this, mineFactory,
            () => StatsManager.Speed.Value * playerStats.ShootData.shootMoveSpeedModificator,
            () => !(StateMachine.nextState.Value is DashStatePlayer),
            "Shoot", "AimWalking", "AimIdle");
        DamageState =
            new DamageState(this, new FmodAudioData("Actors/Players/Hitting", transform), null,
                durationDamageState, "Damage");

        DeathState = new DeathStatePlayer(this, "Death");

        AimState = new AimStatePlayer(this, () => StatsManager.Speed.Value * playerStats.ShootData.shootMoveSpeedModificator,
            "Aim", "AimWalking", "AimIdle");
        AutoBowState = new AutoBowStatePlayer(this, autoBowArrowPool, splashPool,
            () => StatsManager.Speed.Value * playerStats.ShootData.shootMoveSpeedModificator,
            "AutoBowShoot", "AimWalking", "AimIdle");
        PowerShotState = new PowerShotStatePlayer(this, powerShotArrowPool, "PowerShot",
            "AimWalking",
            "AimIdle", new FmodAudioData("Actors/Players/Classes/Miner/ShootCharge", transform));
        QueueUltimateState = new QueueUltimateStatePlayer(this, arrowFactory,
            () => StatsManager.Speed.Value * playerStats.ShootData.shootMoveSpeedModificator, "QueueUltimate",
            "AimWalking", "AimIdle");
        AutoBowState = new AutoBowStatePlayer(this, autoBowArrowPool, splashPool,
            () => StatsManager.Speed.Value * playerStats.ShootData.shootMoveSpeedModificator,
            "AutoBowShoot", "AimWalking", "AimIdle");
        ShotgunUltimateState = new ShotgunUltimateStatePlayer(this, arrowFactory,
            () => StatsManager.Speed.Value * playerStats.ShootData.shootMoveSpeedModificator,
            "ShotgunBowShoot", "AimWalking", "AimIdle");

        // Idle is registered as the default, damage-recovery and idle state used by the base
        // class.
        StateDefault = IdleState;
        DamageStateDefault = DamageState;
        IdleStateDefault = IdleState;

        // Re-publishes state events on this controller's own streams, so listeners do not need
        // references to individual states.
        AttackState.OnAltShoot
            .Subscribe(arrow => OnAltShoot.OnNext(arrow))
            .AddTo(this);

        AttackState.OnPerfectShoot
            .Subscribe(arrow => OnPerfectShoot.OnNext(arrow))
            .AddTo(this);

        MineState.OnShoot
            .Subscribe(arrow => OnShoot.OnNext(arrow))
            .AddTo(this);

        // Input is turned off at once; after 100 ms the mine count is restored to its base maximum
        // and DeathState is entered.
        OnDied
            .Do(_ => PlayerInputManager.SetActive(false))
            .Delay(TimeSpan.FromMilliseconds(100))
            .Subscribe(_ =>
            {
                MineCount.ChangeTo(MineCount.MaxValue.Base, true);
                StateMachine.SetState(DeathState);
            })
            .AddTo(this);

        // On a 2D trigger while in ParryStatePlayer, finds a StateManager on the collider or its
        // parents, stuns it with the player's stun force and duration, two block sounds and
        // DefenceBreaking, then shakes the camera with cameraShakeParams.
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
            })
            .AddTo(this);

        // Each local function returns a new predicate; the state machine calls these predicates to
        // decide whether a transition fires.
        System.Func<bool> isMoving() => () => PlayerInputManager.Movement.Value != Vector2.zero;
        System.Func<bool> isNotMoving() => () => PlayerInputManager.Movement.Value == Vector2.zero;
        System.Func<bool> isDashing() => () =>
            PlayerInputManager.Dash.Value && IsChangingStaminaAllowed(DashState.StaminaCost);

        System.Func<bool> isNotDashing() => () => !DashState.IsPerforming;

        // The bindings are swapped by device: on gamepad the Aiming input fires the primary bow
        // and Attack places mines, on other devices the reverse. Both actions also require enough
        // stamina for shootStaminaCost.
        System.Func<bool> isAttacking() => () =>
            bowWeaponView != null && (PlayerInputManager.CurrentDeviceType.Value == PlayerInputManager.DeviceType.Gamepad ? PlayerInputManager.Aiming.Value : PlayerInputManager.Attack.Value)&&
            IsChangingStaminaAllowed(playerStats.ShootData.shootStaminaCost);

        // Leaves the attack when the button is released during an attack in progress, or at once
        // when an auto bow reaches full charge.
        System.Func<bool> isNotAttacking() => () =>
            (!(PlayerInputManager.CurrentDeviceType.Value == PlayerInputManager.DeviceType.Gamepad
                   ? PlayerInputManager.Aiming.Value
                   : PlayerInputManager.Attack.Value) &&
             AttackState.IsPerforming) ||
            (AttackState.IsMaxCharge && bowWeaponView != null && bowWeaponView.Bow.IsAuto);

        // Mine placement needs a bow view, at least one mine, enough stamina and the bow equipment
        // active in the inventory.
        System.Func<bool> isShooting() => () =>
            BowView != null && SecondaryWeaponIsAvailable &&
            (PlayerInputManager.CurrentDeviceType.Value == PlayerInputManager.DeviceType.Gamepad ? PlayerInputManager.Attack.Value: PlayerInputManager.Aiming.Value) && IsChangingStaminaAllowed(playerStats.ShootData.shootStaminaCost) &&
            Inventory.IsActive(BowView.Equipment);

        // Returns to idle only after release, and only once MineState reports full charge and at
        // least one mine remains.
        System.Func<bool> isNotShooting() => () =>
            !(PlayerInputManager.CurrentDeviceType.Value == PlayerInputManager.DeviceType.Gamepad ? PlayerInputManager.Attack.Value: PlayerInputManager.Aiming.Value) &&
            SecondaryWeaponIsAvailable && MineState.IsMaxCharge && BowView != null;

        // Damage recovery to idle also waits if the previous state was PrepareStatePlayer.
        System.Func<bool> isNotDamaging() => () => !DamageStateDefault.IsPerforming && !(StateMachine.previousState.Value is PrepareStatePlayer);
        System.Func<bool> isPreparingAutoBowShoot() => () =>
            IsPreparingAutoBow() && !AttackState.IsPerforming && IsChangingStaminaAllowed(AutoBowState.StaminaCost);
        System.Func<bool> isPreparingShotgunBow() => () =>
            IsPreparingShotgunBow() && !AttackState.IsPerforming && IsChangingStaminaAllowed(ShotgunUltimateState.StaminaCost);
        System.Func<bool> isShotgunBowUltimate() => () =>
            !ShotgunUltimateState.IsPerforming && !PlayerInputManager.Attack2.Value;
        System.Func<bool> isPreparingQueueUltimate() => () =>
            IsPreparingQueueUltimate() && !AttackState.IsPerforming && !QueueUltimateState.IsPerforming && IsChangingStaminaAllowed(AutoBowState.StaminaCost);
        System.Func<bool> isAutoBowShootPerformed() => () =>
            !AutoBowState.IsPerforming && !PlayerInputManager.Attack2.Value;
        // The power shot is also blocked while an artifact action is in progress.
        System.Func<bool> isPreparingPowerShot() => () =>
            IsPreparingPowerShot() && !ArtifactManager.ActionableInProgress.Value && !AttackState.IsPerforming && IsChangingStaminaAllowed(PowerShotState.StaminaCost);
        System.Func<bool> isPowerShotPerformed() => () =>
            !PowerShotState.IsPerforming && !PlayerInputManager.Attack2.Value;
        System.Func<bool> isQueueUltimated() => () => !QueueUltimateState.IsPerforming;

        // Idle and Movement swap purely on whether there is any movement input.
        AddTransition(IdleState, MovementState, isMoving());
        AddTransition(MovementState, IdleState, isNotMoving());

        AddTransition(IdleState, DashState, isDashing());
        AddTransition(MovementState, DashState, isDashing());
        AddTransition(DashState, IdleState, isNotDashing());

        // Dash can cut into attack, aim and mine placement whenever isDashing holds.
        AddTransition(AttackState, DashState, isDashing());
        AddTransition(AimState, DashState, isDashing());
        AddTransition(MineState, DashState, isDashing());

        // Leaving damage can go straight into an attack or mine placement if that input is already
        // held.
        AddTransition(DamageStateDefault, IdleState, isNotDamaging());
        AddTransition(DamageStateDefault, AttackState, isAttacking());
        AddTransition(DamageStateDefault, MineState, isShooting());

        AddTransition(MovementState, MineState, isShooting());
        AddTransition(IdleState, MineState, isShooting());
        AddTransition(MineState, IdleState, isNotShooting());

        AddTransition(MovementState, AttackState, isAttacking());
        AddTransition(IdleState, AttackState, isAttacking());
        AddTransition(AttackState, IdleState, isNotAttacking());

        // Each ultimate can start from Aim, Idle, Dash or Movement; the ones tied to Attack2
        // return to Idle only after the state finishes and Attack2 is released, so holding the
        // button cannot re-enter at once.
        AddTransition(AimState, PowerShotState, isPreparingPowerShot());
        AddTransition(IdleState, PowerShotState, isPreparingPowerShot());
        AddTransition(DashState, PowerShotState, isPreparingPowerShot());
        AddTransition(MovementState, PowerShotState, isPreparingPowerShot());
        AddTransition(PowerShotState, IdleState, isPowerShotPerformed());

        AddTransition(AimState, QueueUltimateState, isPreparingQueueUltimate());
        AddTransition(IdleState, QueueUltimateState, isPreparingQueueUltimate());
        AddTransition(DashState, QueueUltimateState, isPreparingQueueUltimate());
        AddTransition(MovementState, QueueUltimateState, isPreparingQueueUltimate());

        AddTransition(QueueUltimateState, IdleState, isQueueUltimated());

        AddTransition(AimState, AutoBowState, isPreparingAutoBowShoot());
        AddTransition(IdleState, AutoBowState, isPreparingAutoBowShoot());
        AddTransition(DashState, AutoBowState, isPreparingAutoBowShoot());
        AddTransition(MovementState, AutoBowState, isPreparingAutoBowShoot());

        AddTransition(AutoBowState, IdleState, isAutoBowShootPerformed());

        AddTransition(AimState, ShotgunUltimateState, isPreparingShotgunBow());
        AddTransition(IdleState, ShotgunUltimateState, isPreparingShotgunBow());
        AddTransition(DashState, ShotgunUltimateState, isPreparingShotgunBow());
        AddTransition(MovementState, ShotgunUltimateState, isPreparingShotgunBow());

        AddTransition(ShotgunUltimateState, IdleState, isShotgunBowUltimate());

        // The starting state is set only after every transition is registered.
        StateMachine.SetState(IdleState);

        // The charging VFX is instantiated and attached at powerShootChargingVFXPlace on the first
        // state emission, then shown only while the current state is PowerShotStatePlayer and
        // hidden otherwise.
        CurrentState
            .Select(x => x.GetType() == typeof(PowerShotStatePlayer))
            .Subscribe(x =>
            {
                if (powerShootChargingVFXInstant == null)
                {
                    powerShootChargingVFXInstant = Instantiate(powerShootChargingVFXGO);

                    powerShootChargingVFXInstant.OnSpawned(powerShootChargingVFXPlace);
                }

                powerShootChargingVFXInstant.Show(x);
            })
            .AddTo(this);
    }

    public override bool IsAiming()
    {
        // Holding Attack also counts as aiming, on top of the base rule.
        return base.IsAiming() || PlayerInputManager.Attack.Value;
    }

    public override bool IsAimingAxe()
    {
        // Axe aiming applies only with an active weapon view and a throw-type ultimate, and not
        // during damage recovery.
        if (base.IsAimingAxe() && WeaponView != null && Inventory.IsActive(WeaponView.Equipment))
        {
            if (UltimateManager.WeaponUltimate is ThrowUltimate || UltimateManager.WeaponUltimate is ReboundThrowUltimate)
            {
                return !DamageStateDefault.IsPerforming;
            }
        }

        return false;
    }

    public override bool IsAimingBowUltimate()
    {
        // Bow-ultimate aiming accepts any of the four bow ultimates, needs the bow equipment
        // active, and is off during damage recovery.
        if (base.IsAimingBowUltimate() && BowView != null && Inventory.IsActive(BowView.Equipment))
        {
            if (UltimateManager.WeaponUltimate is AutoBowUltimate ||
                UltimateManager.WeaponUltimate is PowerShotUltimate ||
                UltimateManager.WeaponUltimate is ShotgunBowUltimate ||
                UltimateManager.WeaponUltimate is QueueBowUltimate)
            {
                return !DamageStateDefault.IsPerforming;
            }
        }

        return false;
    }

    public override bool IsPreparingThrow() => false;

    public override bool IsPreparingHummerUltimate() => false;

    /// <summary>
    /// The four IsPreparing checks share one shape: bow view present, Attack2 held, the matching
    /// ultimate type equipped, and the ultimate available.
    /// </summary>
    public override bool IsPreparingAutoBow()
    {
        return BowView != null && PlayerInputManager.Attack2.Value && UltimateManager.WeaponUltimate != null &&
               UltimateManager.WeaponUltimate is AutoBowUltimate && UltimateManager.IsAvailable;
    }

    public override bool IsPreparingPowerShot()
    {
        return BowView != null && PlayerInputManager.Attack2.Value && UltimateManager.WeaponUltimate != null &&
               UltimateManager.WeaponUltimate is PowerShotUltimate && UltimateManager.IsAvailable;
    }

    public override bool IsPreparingQueueUltimate()
    {
        return BowView != null && PlayerInputManager.Attack2.Value && UltimateManager.WeaponUltimate != null &&
               UltimateManager.WeaponUltimate is QueueBowUltimate && UltimateManager.IsAvailable;
    }

    public override bool IsPreparingShotgunBow()
    {
        return BowView != null && PlayerInputManager.Attack2.Value && UltimateManager.WeaponUltimate != null &&
               UltimateManager.WeaponUltimate is ShotgunBowUltimate && UltimateManager.IsAvailable;
    }

    /// <summary>
    /// Both callbacks given to MineCount permit every change.
    /// </summary>
    public bool IsChangingMaxCooldownAllowed(ModifiableValueData value) => true;

    public bool IsChangingCooldownAllowed(float value) => true;

    /// <summary>
    /// Every call triggers a camera shake of (2, 0.2) before the base damage handling runs.
    /// </summary>
    public override DamageResponseData DealDamage(DamageData damageData)
    {
        OnCameraShake.OnNext((2, 0.2f));

        return base.DealDamage(damageData);
    }

    #region ISecondaryCooldownable

    /// <summary>
    /// The UI reads charges and cooldown as reactive values; the max-charges flag is read straight
    /// from MineCount.
    /// </summary>
    public ReactiveProperty<float> SecondaryWeaponCharges => charges;

    public bool SecondaryWeaponMaxCharges => MineCount.IsMaxValue;

    public ReactiveProperty<float> SecondaryWeaponCooldown => cooldown;

    /// <summary>
    /// The null check keeps this false before Init has created MineCount.
    /// </summary>
    public bool SecondaryWeaponIsAvailable => MineCount != null && !MineCount.IsMinValue;

    public UniRx.Subject<Unit> SecondaryShowGlow => secondaryShowGlow;

    #endregion
}
