/*
 * Controls the Rogue player character: it builds a state machine of idle, movement, dash,
 * prepare/attack/return, damage, death, shoot, aim and knife-throw ultimate states, and wires the
 * transitions between them from input, stamina, the equipped weapon and bow views, and the current
 * ultimate type. Zenject injection stores the factories and stats, then calls Init(this) to create
 * two rechargeable counters: knives for the shoot state and puncture charges for piercing attacks.
 * Each counter refills one unit per interval from a per-frame observable. It is mirrored into
 * reactive properties that the cooldown interfaces expose, and it emits glow signals at certain
 * counts. ConfigureStates also adds the piercing attack. A fully charged attack with a puncture
 * charge left temporarily changes the layer, the attack collider and the sound, and it pushes the
 * body forward. On exit it spends one charge.
 */
using System;
using System.Linq;
using Models;
using Projectiles;
using States.Player;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using Zenject;
using ScrObj.PlayerEquipments.DamagingEquipments;
using States;
using ScrObj.PlayerEquipments.DamagingEquipments.ShootLogic;

/// <summary>
/// Класс Игрока
/// </summary>
public class Rogue : PlayerStateBehaviour, ISecondaryCooldownable, IPrimaryCooldownable
{
    /// <summary>
    /// Начальный спрайт
    /// </summary>
    [SerializeField]
    private Sprite idleSprite;
    
    /// <summary>
    /// Длительность состояния уязвимости
    /// </summary>
    [SerializeField]
    private float durationDamageState = 0.2f;
    
    /// <summary>
    /// Размер точки атаки при пробивающей атаке
    /// </summary>
    [SerializeField]
    private Vector2 attackPointPierceSize;
    
    /// <summary>
    /// Смещение точки атаки при пробивающей атаке
    /// </summary>
    [SerializeField]
    private Vector2 attackPointPierceOffset;
    
    /// <summary>
    /// Интервал звука шагов в состоянии возвращения
    /// </summary>
    [SerializeField]
    private float audioStepReturnState = 0.45f;
    
    /// <summary>
    /// Сила рывка
    /// </summary>
    [SerializeField]
    private int forceDashState = 25;
    
    /// <summary>
    /// Длительность рывка
    /// </summary>
    [SerializeField]
    private float durationDashState = 0.25f;
    
    /// <summary>
    /// Интервал звука шагов в состоянии движения
    /// </summary>
    [SerializeField]
    private float audioStepMovementState = 0.45f;
    
    /// <summary>
    /// Сила толчка при пробивающей атаке
    /// </summary>
    [SerializeField]
    private float pierceHitForce = 95f;
    
    /// <summary>
    /// Длительность между атаками
    /// </summary>
    [SerializeField]
    private float chargedAttackCooldownInterval;

    /// <summary>
    /// Максимальное количество заряженных атак
    /// </summary>
    [SerializeField]
    private int chargedAttackMaxCount;

    /// <summary>
    /// Множитель силы атаки
    /// </summary>
    [SerializeField]
    private float attackForceMultiplier = 1.1f;

    /// <summary>
    /// Фабрика стрел
    /// </summary>
    private KnifeProjectile.Factory arrowFactory;
    
    /// <summary>
    /// Информация о персонаже
    /// </summary>
    private ScrObj.PlayerStats playerStats;

    /// <summary>
    /// Призрак
    /// </summary>
    private GhostEffect.Pool ghost;

    private GhostEffect effect;

    /// <summary>
    /// Состояние выстрела
    /// </summary>
    public ShootStatePlayer ShootState { get; private set; }

    /// <summary>
    /// Состояние простоя
    /// </summary>
    public IdleStatePlayer IdleState { get; private set; }

    /// <summary>
    /// Состояние прицеливания
    /// </summary>
    public AimStatePlayer AimState { get; private set; }

    /// <summary>
    /// Состояние движения
    /// </summary>
    public MovementStatePlayer MovementState { get; private set; }
    
    /// <summary>
    /// Состояние рывка
    /// </summary>
    public DashStatePlayer DashState { get; private set; }

    /// <summary>
    /// Состояние подготовки
    /// </summary>
    public PrepareStatePlayer PrepareState { get; private set; }

    /// <summary>
    /// Состояние атаки
    /// </summary>
    public AttackStatePlayer AttackState { get; private set; }

    /// <summary>
    /// Состояние возвращения
    /// </summary>
    public ReturnStatePlayer ReturnState { get; private set; }

    /// <summary>
    /// Состояние уязвимости
    /// </summary>
    public DamageState DamageState { get; private set; }

    /// <summary>
    /// Состояние смерти
    /// </summary>
    public DeathStatePlayer DeathState { get; private set; }

    /// <summary>
    /// Emits once for each piercing attack, from the AttackState enter subscription in
    /// ConfigureStates. It fires after the layer switches and before the attack collider is resized
    /// and the impulse is applied.
    /// </summary>
    public Subject<Unit> OnStartPenetrationAttack = new Subject<Unit>();

    /// <summary>
    /// Created in ConfigureStates and entered from idle, dash, movement or return while
    /// IsPreparingHummerUltimate holds. The state machine leaves it for idle as soon as it stops
    /// performing.
    /// </summary>
    public KnifeThrowUltimateState KnifeThrowUltimate { get; private set; }

    /// <summary>
    /// Логика метания ножей
    /// </summary>
    [SerializeField]
    private ThrowKnife throwKnifeLogic;

    /// <summary>
    /// Количество метательных ножей
    /// </summary>
    public Custom.Values.RechargableValue KnifeCount;

    /// <summary>
    /// Кулдаун полученных метательных ножей
    /// </summary>
    private ReactiveProperty<float> cooldown;

    /// <summary>
    /// Доступное количество метательных ножей
    /// </summary>
    private ReactiveProperty<float> charges;
    
    /// <summary>
    /// Время последнего заряда
    /// </summary>
    private float lastRechargeTime;

    /// <summary>
    /// Количество пробиваний брони
    /// </summary>
    public Custom.Values.RechargableValue PunctureCount;
    
    /// <summary>
    /// Кулдаун полученных зарядов на пробивающие атаки
    /// </summary>
    private ReactiveProperty<float> pimaryCooldown;

    /// <summary>
    /// Доступное количество зарядов на пробивающие атаки
    /// </summary>
    private ReactiveProperty<float> pimaryCharges;
    
    /// <summary>
    /// Время последнего заряда зарядов атак
    /// </summary>
    private float lastPimaryRechargeTime;

    #region ICooldownable

    /// <summary>
    /// Количество зарядов
    /// </summary>
    public ReactiveProperty<float> SecondaryWeaponCharges => charges;
    /// <summary>
    /// Максимальное количество зарядов
    /// </summary>
    public bool SecondaryWeaponMaxCharges => KnifeCount.IsMaxValue;
    /// <summary>
    /// Текущее значение перезарядки, от 0 до 1, где 1 - максимальное значение перезарядки
    /// </summary>
    public ReactiveProperty<float> SecondaryWeaponCooldown => cooldown;

    /// <summary>
    /// Можно ли использовать способность сейчас?
    /// </summary>
    public bool SecondaryWeaponIsAvailable => KnifeCount != null && !KnifeCount.IsMinValue;

    /// <summary>
    /// Fires when the knife count rises to exactly 1 or to its maximum. With a maximum of 1, one
    /// refill matches both checks in Init and emits twice.
    /// </summary>
    private Subject<Unit> secondaryShowGlow = new Subject<Unit>();

    /// <summary>
    /// Exposes the knife glow subject so listeners can react to the first refilled knife and to a
    /// full stock.
    /// </summary>
    public Subject<Unit> SecondaryShowGlow => secondaryShowGlow;

    #endregion
    
    #region IPrimaryCooldownable

    /// <summary>
    /// Количество зарядов
    /// </summary>
    public ReactiveProperty<float> PrimaryWeaponCharges => pimaryCharges;
    /// <summary>
    /// Максимальное количество зарядов
    /// </summary>
    public bool PrimaryWeaponMaxCharges => PunctureCount.IsMaxValue;
    /// <summary>
    /// Текущее значение перезарядки, от 0 до 1, где 1 - максимальное значение перезарядки
    /// </summary>
    public ReactiveProperty<float> PrimaryWeaponCooldown => pimaryCooldown;

    /// <summary>
    /// Можно ли использовать способность сейчас?
    /// </summary>
    public bool PrimaryWeaponIsAvailable => PunctureCount != null && !PunctureCount.IsMinValue;

    /// <summary>
    /// Puncture-charge counterpart of the knife glow: emits when PunctureCount rises to 1 or to its
    /// maximum, and twice if both are the same number.
    /// </summary>
    private Subject<Unit> primaryShowGlow = new Subject<Unit>();

    public Subject<Unit> PrimaryShowGlow => primaryShowGlow;

    #endregion

    /// <summary>
    /// Метод загрузки в Zenject
    /// </summary>
    /// <param name="arrowFactory">фабрика стрел</param>
    /// <param name="playerStats">информация о персонаже</param>
    /// <param name="ghost">призрак</param>
    [Inject]
    private void Init(KnifeProjectile.Factory arrowFactory, ScrObj.PlayerStats playerStats, GhostEffect.Pool ghost)
    {
        // The injected dependencies must be stored before Init(this) runs. ConfigureStates later
        // uses arrowFactory and playerStats when it builds the shoot, prepare and ultimate states.
        this.arrowFactory = arrowFactory;
        this.playerStats = playerStats;
        this.ghost = ghost;
        // Creates the knife and puncture counters. The guard inside returns early if either
        // counter already exists, so a repeated injection does not stack extra per-frame
        // subscriptions.
        Init(this);
    }

    protected override void Start()
    {
        base.Start();
        // Recomputes the input direction every 10 ms on a timer, not every frame. AddTo ties the
        // subscription to this component's lifetime.
        Observable
            .Interval(TimeSpan.FromSeconds(0.01f))
            .Subscribe(_ => TargetManager.CalculateInputDirection())
            .AddTo(this);
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        // Forcing idle and restoring the idle sprite on disable means a re-enabled player starts
        // from a neutral pose, not from whatever state it was in.
        ChangeState(IdleState);
        SpriteRenderer.sprite = idleSprite;
    }

    /// <summary>
    /// BowView is checked before ShootState.PerfectTimer, so a player without a bow gets false
    /// without reading the shoot state's timer.
    /// </summary>
    public override bool IsCanPerfectShoot() =>
        base.IsCanPerfectShoot() && BowView != null && ShootState.PerfectTimer.IsPerfect && BowView.HasPerfect;

    /// <summary>
    /// Counts as charged only when a bow view exists and its attack charge has reached its maximum
    /// value.
    /// </summary>
    public override bool IsShootCharged() => BowView != null && BowView.AttackCharge.IsMaxValue;

    /// <summary>
    /// Adds the base conditions to a weapon view whose IsPerfectAvailable flag is currently set.
    /// </summary>
    public override bool IsCanPerfectAttack() =>
        base.IsCanPerfectAttack() && WeaponView != null && WeaponView.IsPerfectAvailable.Value;

    public override bool IsAttackCharged() => WeaponView != null && WeaponView.AttackCharge.IsMaxValue;

    /// <summary>
    /// Perfect block is never available to this class.
    /// </summary>
    public override bool IsCanPerfectBlock() => false;

    public override void SetIdle()
    {
        // Sends the state machine straight to the idle state, no matter which state is current.
        ChangeState(IdleState);
    }

    /// <summary>
    /// Конфигурация состояний
    /// </summary>
    public override void ConfigureStates()
    {
        // Idle has zero movement and an empty clip array, so it plays no step sounds.
        IdleState = new IdleStatePlayer(
            this,
            () => Vector2.zero,
            new AudioClip[0],
            "Idle");

        // The step interval is read through a lambda, so changes to audioStepMovementState take
        // effect without rebuilding the state.
        MovementState = new MovementStatePlayer(this, 
            new FmodAudioData("Actors/Players/Walking", transform), 
            () => audioStepMovementState, "Walking");

        // The dash uses the current movement input, or the last direction when the stick is
        // released, so a dash from standing goes the way the player last moved. The second lambda
        // tests whether the previous state was prepare, shoot or return. The third resets charge
        // and the perfect flag on both weapon and bow, so a dash discards any built-up attack.
        DashState = new DashStatePlayer(this, 
            EffectManager, 
            () => PlayerInputManager.Movement.Value == Vector2.zero ? PlayerInputManager.LastDirection.Value : PlayerInputManager.Movement.Value,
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

        // The multipliers and the perfect-timing window are read from playerStats through lambdas
        // at use time, not copied here.
        PrepareState = new PrepareStatePlayer(this, 
            null,
            () => playerStats.AttackData.maxChargeDamageMultiplier,
            () => playerStats.AttackData.perfectTimingDuration,
            () => playerStats.AttackData.perfectMultiplier,
            "Prepare2", null, "Walking", "Idle");

        // The stamina cost is re-read on every check. The weapon view is taken from PrepareState,
        // so the attack uses the weapon chosen while preparing.
        AttackState = new AttackStatePlayer(
            this, 
            BodyDirectionalTransforms, 
            () => StatsManagerPlayer.AttackStaminaCost.Value,
            () => PrepareState.CurrentWeaponView, 
            new FmodAudioData("Actors/Players/Classes/Rogue/DaggerAttack", transform), 
            "Attack", null, true, 0, 6f, AttackDirection.ThrustClose, attackForceMultiplier);

        // Return follows the attack's direction and the attack's weapon view. Both are read
        // lazily, when the return state asks for them.
        ReturnState = new ReturnStatePlayer(this,
            BodyDirectionalTransforms,
            () => AttackState.Direction,
            new FmodAudioData("Actors/Players/Walking", transform), 
            () => audioStepReturnState,
            () => AttackState.CurrentWeaponView, "Return", "Idle", "Walking");

        DamageState = new DamageState(this, new FmodAudioData("Actors/Players/Hitting", transform),
            null, durationDamageState, "Damage");

        DeathState = new DeathStatePlayer(this, "Death");

        // Move speed while shooting is the current speed times the shoot modifier. The predicate
        // stays true only while aiming with knives available and no dash queued as the next state.
        ShootState = new ShootStatePlayer(this, arrowFactory,
            () => StatsManager.Speed.Value * playerStats.ShootData.shootMoveSpeedModificator,
            () => !(StateMachine.nextState.Value is DashStatePlayer) && PlayerInputManager.Aiming.Value && SecondaryWeaponIsAvailable,
            () => playerStats.ShootData.perfectTimingDuration,
            () => playerStats.ShootData.maxChargeDamageMultiplier,
            () => playerStats.ShootData.perfectMultiplier,
            "Shoot", "AimWalking", "AimIdle");

        // Uses the same speed scaling as shooting. The transitions below choose aim over shoot
        // when stamina is too low to shoot.
        AimState = new AimStatePlayer(this,
            () => StatsManager.Speed.Value * playerStats.ShootData.shootMoveSpeedModificator,
            "Aim", "AimWalking", "AimIdle");

        // Unlike the other states, the ultimate's stamina cost is computed once here from the
        // current AttackStaminaCost. Later stat changes do not reach it.
        KnifeThrowUltimate = new KnifeThrowUltimateState(this, arrowFactory,
            StatsManagerPlayer.AttackStaminaCost.Value * playerStats.AttackFromShieldStaminaMultiplier, "Idle3");

        StateDefault = IdleState;
        DamageStateDefault = DamageState;
        IdleStateDefault = IdleState;
        
        // Forwards the shoot state's events to the subjects this class exposes, so listeners on
        // the player hear every shot type.
        ShootState.OnPerfectShoot.Subscribe(arrow => OnPerfectShoot.OnNext(arrow)).AddTo(this);
        ShootState.OnChargedShoot.Subscribe(arrow => OnChargedShoot.OnNext(arrow)).AddTo(this);
        ShootState.OnShoot.Subscribe(arrow => OnShoot.OnNext(arrow)).AddTo(this);

        // Input is turned off at once on death. The death state is entered 100 ms later.
        OnDied
            .Do(_ => PlayerInputManager.SetActive(false))
            .Delay(TimeSpan.FromMilliseconds(100))
            .Subscribe(_ =>
            {
                StateMachine.SetState(DeathState);
            })
            .AddTo(this);

        // When an attack is interrupted, the return state is entered and exited immediately
        // without becoming current. This runs its setup and cleanup, and then the weapon direction
        // is reset.
        AttackState.OnInterrupted
            .Subscribe(_ =>
            {
                ReturnState.OnEnter();
                ReturnState.OnExit();
                if (WeaponView != null)
                    WeaponView.ResetDirection();
            }).AddTo(this);
        
        // Parry stun: a trigger contact passes only if perfect block is allowed and the current
        // state's exact type is ParryStatePlayer. The other collider must also have a StateManager
        // among its parents. That manager is then stunned with the player's stun stats and the
        // camera shakes.
        this.OnTriggerEnter2DAsObservable()
            .Where(x => IsCanPerfectBlock())
            .Where(x => StateMachine?.currentState?.Value?.GetType() == typeof(ParryStatePlayer))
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

        #region Состояния реализованной машины

        // Idle and movement swap purely on whether movement input is zero.
        AddTransition(IdleState, MovementState,
            () => PlayerInputManager.Movement.Value != Vector2.zero);
        AddTransition(MovementState, IdleState,
            () => PlayerInputManager.Movement.Value == Vector2.zero);
        // Dash can be entered from idle, movement, attack, prepare, return and shoot when the dash
        // input is set and stamina covers DashState.StaminaCost. It always falls back to idle once
        // the dash stops performing.
        AddTransition(IdleState, DashState,
            () => PlayerInputManager.Dash.Value && IsChangingStaminaAllowed(DashState.StaminaCost));
        AddTransition(MovementState, DashState,
            () => PlayerInputManager.Dash.Value && IsChangingStaminaAllowed(DashState.StaminaCost));
        AddTransition(AttackState, DashState,
            () => PlayerInputManager.Dash.Value && IsChangingStaminaAllowed(DashState.StaminaCost));
        AddTransition(DashState, IdleState, 
            () => !DashState.IsPerforming);
        // Prepare needs all of these: a weapon view, the primary attack held without the
        // secondary, no attack still performing, enough attack stamina and no aiming. The same
        // condition is repeated for dash, movement and return.
        AddTransition(IdleState, PrepareState, 
            () => WeaponView != null && PlayerInputManager.Attack.Value && !PlayerInputManager.Attack2.Value && !AttackState.IsPerforming && IsChangingStaminaAllowed(AttackState.StaminaCost.Invoke()) && !IsAiming());
        AddTransition(DashState, PrepareState, 
            () => WeaponView != null && PlayerInputManager.Attack.Value && !PlayerInputManager.Attack2.Value && !AttackState.IsPerforming && IsChangingStaminaAllowed(AttackState.StaminaCost.Invoke()) && !IsAiming());
        AddTransition(MovementState, PrepareState, 
            () => WeaponView != null && PlayerInputManager.Attack.Value && !PlayerInputManager.Attack2.Value && !AttackState.IsPerforming && IsChangingStaminaAllowed(AttackState.StaminaCost.Invoke()) && !IsAiming());
        AddTransition(ReturnState, IdleState,
            () => !ReturnState.IsPerforming);
        AddTransition(ReturnState, PrepareState, 
            () => WeaponView != null && PlayerInputManager.Attack.Value && !PlayerInputManager.Attack2.Value && !AttackState.IsPerforming && IsChangingStaminaAllowed(AttackState.StaminaCost.Invoke()) && !IsAiming());
        // The attack launches when the button is released, but only if prepare has charged and the
        // weapon view is active.
        AddTransition(PrepareState, AttackState, 
            () => WeaponView != null && !PlayerInputManager.Attack.Value && WeaponView.isActiveAndEnabled && PrepareState.HasCharged);
        AddTransition(PrepareState, DashState, 
            () => PlayerInputManager.Dash.Value && IsChangingStaminaAllowed(DashState.StaminaCost));
        AddTransition(ReturnState, DashState, 
            () => PlayerInputManager.Dash.Value && IsChangingStaminaAllowed(DashState.StaminaCost));
        AddTransition(ShootState, DashState, 
            () => PlayerInputManager.Dash.Value && IsChangingStaminaAllowed(DashState.StaminaCost));
        AddTransition(AttackState, IdleState, 
            () => !AttackState.IsPerforming);
        // Unlike the damage exits below, this one does not wait for the damage state to finish.
        // Holding aim with bow, stamina and knives available cuts straight into shooting.
        AddTransition(DamageStateDefault, ShootState,
            () => BowView != null && PlayerInputManager.Aiming.Value && IsChangingStaminaAllowed(playerStats.ShootData.shootStaminaCost)
                && Inventory.IsActive(BowView.Equipment) && SecondaryWeaponIsAvailable);
        // After damage ends, a player who was preparing and still holds the attack goes back to
        // prepare. Any other previous state leads to idle.
        AddTransition(DamageStateDefault, PrepareState,
            () => !DamageStateDefault.IsPerforming && StateMachine.previousState.Value is PrepareStatePlayer
                         && WeaponView != null && PlayerInputManager.Attack.Value && !PlayerInputManager.Attack2.Value && !AttackState.IsPerforming && IsChangingStaminaAllowed(AttackState.StaminaCost.Invoke()) && !IsAiming());
        AddTransition(DamageStateDefault, IdleState,
            () => !DamageStateDefault.IsPerforming && !(StateMachine.previousState.Value is PrepareStatePlayer));
        // Shooting needs a bow view, aim held, shoot stamina, the bow equipment active in the
        // inventory and at least one knife.
        AddTransition(MovementState, ShootState,
            () => BowView != null && PlayerInputManager.Aiming.Value && IsChangingStaminaAllowed(playerStats.ShootData.shootStaminaCost)
                         && Inventory.IsActive(BowView.Equipment) && SecondaryWeaponIsAvailable);
        AddTransition(IdleState, ShootState,
            () => BowView != null && PlayerInputManager.Aiming.Value && IsChangingStaminaAllowed(playerStats.ShootData.shootStaminaCost)
                         && Inventory.IsActive(BowView.Equipment) && SecondaryWeaponIsAvailable);
        AddTransition(ReturnState, ShootState,
            () => BowView != null && PlayerInputManager.Aiming.Value && IsChangingStaminaAllowed(playerStats.ShootData.shootStaminaCost)
                         && Inventory.IsActive(BowView.Equipment) && SecondaryWeaponIsAvailable);
        // Shooting ends when aim is released, or when the alt attack is released while the shot is
        // performing, or when an auto bow reaches full charge.
        AddTransition(ShootState, IdleState,
            () => !PlayerInputManager.Aiming.Value ||
                  (!PlayerInputManager.AltAttack.Value && ShootState.IsPerforming) ||
                  (ShootState.IsMaxCharge && BowView != null && BowView.Bow.IsAuto));
        // Aim is the low-stamina twin of shoot: the same bow and input checks, but with stamina
        // insufficient and no knife check. It returns to idle only when aim is released.
        AddTransition(MovementState, AimState,
            () => BowView != null && PlayerInputManager.Aiming.Value && !IsChangingStaminaAllowed(playerStats.ShootData.shootStaminaCost) 
                         && Inventory.IsActive(BowView.Equipment));
        AddTransition(IdleState, AimState,
            () => BowView != null && PlayerInputManager.Aiming.Value && !IsChangingStaminaAllowed(playerStats.ShootData.shootStaminaCost) 
                         && Inventory.IsActive(BowView.Equipment));
        AddTransition(ReturnState, AimState,
            () => BowView != null && PlayerInputManager.Aiming.Value && !IsChangingStaminaAllowed(playerStats.ShootData.shootStaminaCost) 
                         && Inventory.IsActive(BowView.Equipment));
        AddTransition(AimState, IdleState,
            () => !PlayerInputManager.Aiming.Value);
        // The knife-throw ultimate also needs no running attack, no artifact action in progress,
        // enough of its fixed stamina cost and no aiming.
        AddTransition(IdleState, KnifeThrowUltimate,
            () => IsPreparingHummerUltimate() && !AttackState.IsPerforming && !ArtifactManager.ActionableInProgress.Value && IsChangingStaminaAllowed(KnifeThrowUltimate.StaminaCost) && !IsAiming());
        AddTransition(DashState, KnifeThrowUltimate,
            () => IsPreparingHummerUltimate() && !AttackState.IsPerforming && !ArtifactManager.ActionableInProgress.Value && IsChangingStaminaAllowed(KnifeThrowUltimate.StaminaCost) && !IsAiming());
        AddTransition(MovementState, KnifeThrowUltimate,
            () => IsPreparingHummerUltimate() && !AttackState.IsPerforming && !ArtifactManager.ActionableInProgress.Value && IsChangingStaminaAllowed(KnifeThrowUltimate.StaminaCost) && !IsAiming());
        AddTransition(ReturnState, KnifeThrowUltimate,
            () => IsPreparingHummerUltimate() && !AttackState.IsPerforming && !ArtifactManager.ActionableInProgress.Value && IsChangingStaminaAllowed(KnifeThrowUltimate.StaminaCost) && !IsAiming());
        AddTransition(KnifeThrowUltimate, IdleState,
            () => !KnifeThrowUltimate.IsPerforming);
        
        #endregion
        
        // The machine starts in idle once all states and transitions exist.
        StateMachine.SetState(IdleState);

        // This flag is shared by three closures: the enter handler sets it, the exit handler
        // clears it, and while it is set a gray ghost with a 0.2 duration spawns each update.
        // ThrottleFirst with 1 ms allows at most one per millisecond.
        var perfectAttack = false;
        Observable
            .EveryUpdate()
            .Where(_ => perfectAttack)
            .ThrottleFirst(TimeSpan.FromMilliseconds(1))
            .Subscribe(_ => { ghost.Spawn(this, 0.2f, Color.gray); })
            .AddTo(this);

        // The normal collider size and offset are captured once, so the exit handler can restore
        // them after a piercing attack. AttackPoint must carry a CapsuleCollider2D, or reading
        // size fails.
        var attackCollider = AttackPoint.GetComponent<CapsuleCollider2D>();
        var attackPointSize = attackCollider.size;
        var attackPointOffset = attackCollider.offset;

        // The piercing variant runs only when the prepared weapon's charge is at maximum and a
        // puncture charge remains. With chargedAttackMaxCount 2, two full-charge attacks in a row
        // pierce, and the third is normal until a charge refills.
        AttackState.OnEnterState
            .Where(_ => PrepareState.CurrentWeaponView.AttackCharge.IsMaxValue)
            .Where(_ => PrimaryWeaponIsAvailable)
            .Subscribe(_ =>
            {
                AttackState.ChangeSound(new FmodAudioData("Actors/Players/Classes/Rogue/PenetrationAttack", transform));
                // The player moves to the BatteringRam layer only for the piercing attack. The
                // exit handler moves it back to Player.
                gameObject.layer = LayerMask.NameToLayer("BatteringRam");
                
                OnStartPenetrationAttack.OnNext(Unit.Default);
                attackCollider.size = attackPointPierceSize;
                attackCollider.offset = attackPointPierceOffset;
                
                // The impulse is the aim direction scaled by pierceHitForce, so a unit direction
                // with the default 95 gives an impulse of magnitude 95.
                Rigidbody.AddForce(TargetManager.Direction.Value * pierceHitForce, ForceMode2D.Impulse);
                perfectAttack = true;
            })
            .AddTo(this);
        
        // The charge is spent on exit, not on entry, so PrimaryWeaponIsAvailable stays true for
        // the whole attack. The sound, layer and collider are restored to their normal values.
        AttackState.OnExitState
            .Where(_ => perfectAttack)
            .Subscribe(_ =>
            {
                AttackState.ChangeSound(new FmodAudioData("Actors/Players/Classes/Rogue/DaggerAttack", transform));
                gameObject.layer = LayerMask.NameToLayer("Player");
                
                attackCollider.size = attackPointSize;
                attackCollider.offset = attackPointOffset;
                
                PunctureCount.ChangeAt(-1, true);

                perfectAttack = false;
            })
            .AddTo(this);

        // Each time idle becomes current with an inventory, a bow and a primary hand, the bow is
        // hidden and the primary hand's views are shown as weapon views.
        CurrentState
            .Where(x => x is IdleStatePlayer)
            .Where(x => Inventory != null && BowView != null && Inventory.PrimaryHandView != null)
            .Subscribe(x =>
            {
                BowView.Hide(true);
                Inventory.PrimaryHandView.EquipmentViews.Select(x => x as WeaponView).ForEach(x => x.Show());
            })
            .AddTo(this);
    }

    /// <summary>
    /// Aiming is suppressed while the damage state performs. That also lifts the no-aiming
    /// condition on the prepare and ultimate transitions.
    /// </summary>
    public override bool IsAiming() => base.IsAiming() && !DamageStateDefault.IsPerforming;

    /// <summary>
    /// Axe aiming applies only when the equipped weapon is active and the weapon ultimate is
    /// KnifeThrowUltimate.
    /// </summary>
    public override bool IsAimingAxe() => base.IsAimingAxe() && WeaponView != null && Inventory.IsActive(WeaponView.Equipment) &&
                                            UltimateManager.WeaponUltimate is KnifeThrowUltimate && !DamageStateDefault.IsPerforming;

    /// <summary>
    /// Bow ultimate aiming requires an active bow and one of the four bow ultimate types.
    /// </summary>
    public override bool IsAimingBowUltimate() =>
        base.IsAimingBowUltimate() && BowView != null && Inventory.IsActive(BowView.Equipment) &&
        (UltimateManager.WeaponUltimate is AutoBowUltimate
         || UltimateManager.WeaponUltimate is PowerShotUltimate
         || UltimateManager.WeaponUltimate is ShotgunBowUltimate
         || UltimateManager.WeaponUltimate is QueueBowUltimate) && !DamageStateDefault.IsPerforming;

    /// <summary>
    /// Every preparing check needs the matching view, the secondary attack held, the specific
    /// ultimate type and UltimateManager.IsAvailable.
    /// </summary>
    public override bool IsPreparingThrow() => WeaponView != null && PlayerInputManager.Attack2.Value &&
        (UltimateManager.WeaponUltimate is ThrowUltimate || UltimateManager.WeaponUltimate is ReboundThrowUltimate) && UltimateManager.IsAvailable;

    public override bool IsPreparingAutoBow() => BowView != null && PlayerInputManager.Attack2.Value &&
        UltimateManager.WeaponUltimate != null && UltimateManager.WeaponUltimate is AutoBowUltimate && UltimateManager.IsAvailable;

    /// <summary>
    /// Checked by the transitions into the knife-throw ultimate state.
    /// </summary>
    public override bool IsPreparingHummerUltimate() => WeaponView != null && PlayerInputManager.Attack2.Value &&
        UltimateManager.WeaponUltimate != null && UltimateManager.WeaponUltimate is KnifeThrowUltimate && UltimateManager.IsAvailable;

    public override bool IsPreparingPowerShot() => BowView != null && PlayerInputManager.Attack2.Value &&
        UltimateManager.WeaponUltimate != null && UltimateManager.WeaponUltimate is PowerShotUltimate && UltimateManager.IsAvailable;

    public override bool IsPreparingQueueUltimate() => BowView != null && PlayerInputManager.Attack2.Value &&
        UltimateManager.WeaponUltimate != null && UltimateManager.WeaponUltimate is QueueBowUltimate && UltimateManager.IsAvailable;

    public override bool IsPreparingShotgunBow() => BowView != null && PlayerInputManager.Attack2.Value &&
        UltimateManager.WeaponUltimate != null && UltimateManager.WeaponUltimate is ShotgunBowUltimate && UltimateManager.IsAvailable;

    /// <summary>
    /// Each call shakes the camera with (2, 0.2) before the base implementation handles the damage
    /// data.
    /// </summary>
    public override DamageResponseData DealDamage(DamageData damageData)
    {
        OnCameraShake.OnNext((2, 0.2f));

        return base.DealDamage(damageData);
    }

    #region Настройка скиллов

    /// <summary>
    /// Инициализация зарядов ножей и пробивающих атак
    /// </summary>
    /// <param name="player"></param>
    public void Init(PlayerStateBehaviour player)
    {
        // Both counters are created together, so finding either one non-null means setup has
        // already run.
        if (KnifeCount != null || PunctureCount != null)
        {
            return;
        }
        
        // Starts full, with both value and maximum at MaxKnifeCount. The two allow-predicates
        // below always return true.
        KnifeCount = new Custom.Values.RechargableValue(throwKnifeLogic.MaxKnifeCount, throwKnifeLogic.MaxKnifeCount, IsChangingMaxCooldownAllowed,
            IsChangingCooldownAllowed, IsModifiersChangingAllowed);
        
        // The knife cooldown display starts at 1 and stays there until the count first drops below
        // its maximum.
        cooldown = new ReactiveProperty<float>(1);
        charges = new ReactiveProperty<float>(KnifeCount.Value);
        
        // Runs every frame below max, setting cooldown to |now - (last + interval)| / interval.
        // With interval 2 and last 10: at 10 it is 1, at 11 it is 0.5, at 12 it is 0. Past last +
        // interval, the timer restarts and one knife is added.
        Observable.EveryUpdate()
            .Where(_ => !SecondaryWeaponMaxCharges)
            .Do(_ =>
            {
                cooldown.Value =
                    Mathf.Abs(Time.time - (lastRechargeTime + throwKnifeLogic.Interval)) /
                    throwKnifeLogic.Interval;
            })
            .Where(_ => Time.time > lastRechargeTime + throwKnifeLogic.Interval)
            .Subscribe(_ =>
            {
                lastRechargeTime = Time.time;
                KnifeCount.ChangeAt(1, true);
            })
            .AddTo(this);
        
        // Pairwise emits on changes after the first value. When the previous value was the
        // maximum, the recharge timer restarts, so the first refill takes a full interval from the
        // moment the first knife was spent.
        KnifeCount.ObservableValue.Pairwise()
            .Select(pair => Math.Abs(pair.Previous - KnifeCount.MaxValue.Value) < Mathf.Epsilon)
            .Where(x => x) // filter invoking when max is not changed
            .Subscribe(_ =>
            {
                lastRechargeTime = Time.time;
            })
            .AddTo(this);
        
        KnifeCount.ObservableValue.Pairwise()
            .Where(x => x.Previous < x.Current)
            .Subscribe(x =>
            {
                // Rising to exactly one knife signals that the ability is usable again.
                if (Math.Abs(x.Current - 1) < Mathf.Epsilon)
                {
                    secondaryShowGlow.OnNext(Unit.Default);
                }
                
                // Rising to the maximum signals a full stock.
                if (Math.Abs(x.Current - KnifeCount.MaxValue.Value) < Mathf.Epsilon)
                {
                    secondaryShowGlow.OnNext(Unit.Default);
                }
            })
            .AddTo(this);
        
        // Force notify pushes every counter update to charges, even when the float equals the
        // previous one.
        KnifeCount.ObservableValue
            .Subscribe(x => charges.SetValueAndForceNotify(x))
            .AddTo(this);

        
        // Puncture charges use the same scheme as knives, but with chargedAttackMaxCount and
        // chargedAttackCooldownInterval. A zero interval makes the float division below give
        // infinity or NaN instead of throwing.
        PunctureCount = new Custom.Values.RechargableValue(chargedAttackMaxCount, chargedAttackMaxCount, IsChangingMaxCooldownAllowed,
            IsChangingCooldownAllowed, IsModifiersChangingAllowed);
        
        pimaryCooldown = new ReactiveProperty<float>(1);
        // Seeded from chargedAttackMaxCount directly, which matches the counter's starting value.
        pimaryCharges = new ReactiveProperty<float>(chargedAttackMaxCount);
        
        Observable.EveryUpdate()
            .Where(_ => !PrimaryWeaponMaxCharges)
            .Do(_ =>
            {
                // Same formula as the knife cooldown: it falls from 1 toward 0 as the next
                // puncture charge comes due.
                pimaryCooldown.Value =
                    Mathf.Abs(Time.time - (lastPimaryRechargeTime + chargedAttackCooldownInterval)) / 
                    chargedAttackCooldownInterval;
            })
            .Where(_ => Time.time > lastPimaryRechargeTime + chargedAttackCooldownInterval)
            .Subscribe(_ =>
            {
                lastPimaryRechargeTime = Time.time;
                PunctureCount.ChangeAt(1, true);
            })
            .AddTo(this);
        
        // Spending the first charge from a full count restarts the recharge timer, so the next
        // refill arrives one full interval later.
        PunctureCount.ObservableValue.Pairwise()
            .Select(pair => Math.Abs(pair.Previous - PunctureCount.MaxValue.Value) < Mathf.Epsilon)
            .Where(x => x) // filter invoking when max is not changed
            .Subscribe(_ => lastPimaryRechargeTime = Time.time)
            .AddTo(this);
        
        PunctureCount.ObservableValue
            .Subscribe(x => pimaryCharges.SetValueAndForceNotify(x))
            .AddTo(this);
        
        // Emits the primary glow when puncture charges rise to 1 or to the maximum, mirroring the
        // knife logic.
        PunctureCount.ObservableValue.Pairwise()
            .Where(x => x.Previous < x.Current)
            .Subscribe(x =>
            {
                if (Math.Abs(x.Current - 1) < Mathf.Epsilon)
                {
                    primaryShowGlow.OnNext(Unit.Default);
                }
                
                if (Math.Abs(x.Current - PunctureCount.MaxValue.Value) < Mathf.Epsilon)
                {
                    primaryShowGlow.OnNext(Unit.Default);
                }
            })
            .AddTo(this);
    }

    /// <summary>
    /// Passed to both counters as a predicate and returns true for any value.
    /// </summary>
    public bool IsChangingMaxCooldownAllowed(ModifiableValueData value)
    {
        return true;
    }

    /// <summary>
    /// Passed to both counters alongside the predicate above and also returns true for any value.
    /// </summary>
    public bool IsChangingCooldownAllowed(float value)
    {
        return true;
    }

    #endregion
}
