/*
 * Drives the shield-carrying player character through a state machine built in ConfigureStates.
 * The method creates every state, wires reactive subscriptions for the protective circle, death,
 * interrupted attacks, thrust re-arming and parry stuns, registers input-driven transitions, and
 * finally sets the machine to Idle. Transition predicates read PlayerInputManager each time they
 * are evaluated, so state changes follow live input, stamina and equipment. DealDamage intercepts
 * blockable hits while the shield state is current, reduces them, stuns the attacker or plays a
 * block sound, then hands the reduced data to the base implementation.
 */
using System;
using System.Linq;
using Cinemachine;
using FMODUnity;
using FMODUtils;
using Models;
using Projectiles;
using Projectiles.Arrows;
using Projectiles.AxeProjectile;
using Projectiles.RotatedProjectile;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using Zenject;
using ScrObj.PlayerEquipments.DamagingEquipments;
using States;

public class Shieldbearer : PlayerStateBehaviour
{
	/// <summary>
	/// Shown only while the shield state or the thrust-from-shield state is current; its tint
	/// signals whether a block would stun.
	/// </summary>
	[SerializeField] SpriteRenderer protectiveCircle;
	[SerializeField] Sprite idleSprite;

	/// <summary>
	/// Each state below is created in ConfigureStates, so these properties are null until that
	/// method has run.
	/// </summary>
	public ShieldStatePlayer ShieldState { get; private set;}
	public IdleStatePlayer IdleState { get; private set;}
	public MovementStatePlayer MovementState { get; private set;}
	public DashStatePlayer DashState { get; private set;}
	public ParryStatePlayer ParryState { get; private set;}
	public PrepareStatePlayer PrepareState { get; private set;}
	public AttackStatePlayer AttackState { get; private set;}
	public AttackStatePlayer AttackStateFromShield { get; private set;}
	public ReturnStatePlayer ReturnState { get; private set;}
	public DamageState DamageState { get; private set;}
	public DeathStatePlayer DeathState { get; private set;}
	public ShieldUltimateStatePlayer ShieldUltimateState { get; private set;}
	
	[Space]
	[SerializeField] float durationDamageState = 0.2f; //в секундах
	/// <summary>
	/// Step intervals are handed to states as lambdas that read these fields on every call, so
	/// Inspector edits take effect at runtime.
	/// </summary>
	[SerializeField] float audioStepReturnState = 0.45f;
	[SerializeField] float durationParryState = 0.4f;
	[SerializeField] int forceDashState = 25;
	[SerializeField] float durationDashState = 0.25f; //в секундах
	[SerializeField]float  audioStepMovementState = 0.45f;
	
	Projectile.Factory arrowFactory;
	AutoBowArrow.Pool autoBowArrowPool;
	SplashRadius.Pool splashPool;
	HummerSplash.Pool hummerSplashPool;
	PowerShotArrow.Pool powerShotArrowPool;
	ReboundAxeProjectile.Factory reboundAxeProjectile;
	ScrObj.PlayerStats playerStats;
	RotatedProjectile.Factory rotatedProjectileFactory;
	ShieldMagnet.Pool shieldMagnetPool;
	
	EffectFactory effectFactory;


	/// <summary>
	/// Set to false when a thrust from the shield is launched, and set back to true only after the
	/// alt-attack input is released.
	/// </summary>
	bool isAttackFromShieldAvailable = true;
	
	[Inject]
	void Init(ScrObj.PlayerStats playerStats, ShieldMagnet.Pool shieldMagnetPool, EffectFactory effectFactory)
	{
		this.effectFactory = effectFactory;
		this.playerStats = playerStats;
		this.shieldMagnetPool = shieldMagnetPool;
	}

	protected override void Start()
	{
		base.Start();

		// Recomputes the input direction every 10 ms; AddTo disposes the timer together with this
		// component.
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
		// Forcing Idle and the idle sprite means a re-enabled character does not resume a
		// half-finished action.
		ChangeState(IdleState);
		SpriteRenderer.sprite = idleSprite;
	}

	public override bool IsCanPerfectShoot() =>
		base.IsCanPerfectShoot() && BowView != null && BowView.HasPerfect;

	public override bool IsShootCharged() =>
		BowView != null && BowView.AttackCharge.IsMaxValue;

	public override bool IsCanPerfectAttack() =>
		base.IsCanPerfectAttack() && WeaponView != null && WeaponView.IsPerfectAvailable.Value;

	public override bool IsAttackCharged() =>
		WeaponView != null && WeaponView.AttackCharge.IsMaxValue;
	
	/// <summary>
	/// Always true, so the perfect-block checks in the parry trigger and in DealDamage reduce to
	/// their other conditions.
	/// </summary>
	public override bool IsCanPerfectBlock() =>
		true;

	public override void SetIdle() =>
		ChangeState(IdleState);

	public override void ConfigureStates()
	{
		IdleState = new IdleStatePlayer(
			this,
			() => Vector2.zero,
			Array.Empty<AudioClip>(),
			"Idle"
		);
		
		MovementState = new MovementStatePlayer(this,
			new FmodAudioData("Actors/Players/Walking", transform),
			() => audioStepMovementState,
			"Walking");
		
		// The dash direction falls back to the last input direction when the stick is idle. For
		// example, with no movement input and a last direction of (1,0), the dash goes right. The
		// reset lambda clears both weapon and bow charge and their perfect flags.
		DashState = new DashStatePlayer(
			this,
			EffectManager,
			() => PlayerInputManager.Movement.Value == Vector2.zero ? PlayerInputManager.LastDirection.Value : PlayerInputManager.Movement.Value,
			() => StateMachine.previousState.Value is PrepareStatePlayer or ShootStatePlayer or ReturnStatePlayer,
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
			new FmodAudioData("Actors/Players/Dashing", transform)
		);

		ParryState = new ParryStatePlayer(this,
			new FmodAudioData("Actors/Players/Knight/ParryState", transform),
			() => Vector2.zero,
			durationParryState,
			"Parry",
			null);
		
		PrepareState = new PrepareStatePlayer(
			this,
			null,
			() => playerStats.AttackData.maxChargeDamageMultiplier,
			() => playerStats.AttackData.perfectTimingDuration,
			() => playerStats.AttackData.perfectMultiplier,
			"Prepare");

		AttackState = new AttackStatePlayer(this,
			BodyDirectionalTransforms,
			() => StatsManagerPlayer.AttackStaminaCost.Value,
			() => PrepareState.CurrentWeaponView,
			new FmodAudioData("Actors/Players/AttackShort", transform),
			"Attack");
		
		// Costs more stamina than a normal attack. For example, a base cost of 10 with a
		// multiplier of 1.5 makes the thrust cost 15.
		AttackStateFromShield = new AttackStatePlayer(this,
			BodyDirectionalTransforms,
			() => StatsManagerPlayer.AttackStaminaCost.Value * StatsManagerPlayer.AttackFromShieldStaminaMultiplier.Value,
			() => PrepareState.CurrentWeaponView,
			new FmodAudioData("Actors/Players/AttackLong", transform),
			"Thrust",
			"Attack",
			true,
			0.1f,
			6f,
			AttackDirection.Thrust);
		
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

		DamageState = new DamageState(this, 
			new FmodAudioData("Actors/Players/Hitting", transform),
			null,
			durationDamageState,
			"Damage");

		DeathState = new DeathStatePlayer(this, "Death");

		// Movement speed while shielding is Speed times shootMoveSpeedModificator. For example, 5
		// × 0.5 = 2.5.
		ShieldState = new ShieldStatePlayer(
            this,
            () => StatsManager.Speed.Value * playerStats.ShootData.shootMoveSpeedModificator,
            () => true,
            "Shield",
            "ShieldWalking",
            "ShieldIdle",
            true);

        ShieldUltimateState = new ShieldUltimateStatePlayer(this, null,
			shieldMagnetPool, effectFactory, BodyDirectionalTransforms, "Prepare2", "Attack", "ShieldWalking");
        
        StateDefault = IdleState;
        DamageStateDefault = DamageState;
        IdleStateDefault = IdleState;
		
		// Keeps the circle active while shielding, including during the thrust, which returns to
		// ShieldState when it finishes.
		CurrentState
			.Select(x => x == ShieldState || x == AttackStateFromShield)
			.Subscribe(x => protectiveCircle.gameObject.SetActive(x))
			.AddTo(this);
		
		// DistinctUntilChanged means the colour is written only when the stun readiness flips. The
		// alpha stays at 0.25 in both colours.
		Observable.EveryUpdate()
			.Select(_ => ShieldState.IsCanStun())
			.DistinctUntilChanged()
			.Subscribe(x =>
			{
				Color color = x ? Color.yellow : Color.white;
				color.a = 0.25f;
				protectiveCircle.color = color;
			})
			.AddTo(this);

		// Death is entered 100 ms after OnDied fires, not on the same frame.
		OnDied
			.Delay(TimeSpan.FromMilliseconds(100))
			.Subscribe(_ =>
			{
				StateMachine.SetState(DeathState);
			}).AddTo(this);

		// An interrupted attack never reaches ReturnState through a transition. Instead, the
		// return state's enter and exit run back-to-back, and the weapon direction is reset
		// directly.
		AttackState.OnInterrupted
			.Subscribe(_ =>
			{
				ReturnState.OnEnter();
				ReturnState.OnExit();
				if (WeaponView != null)
				{
					WeaponView.ResetDirection();
				}
			}).AddTo(this);


		// Skip(1) ignores the initial value of AltAttack. Every later release (false) re-arms the
		// thrust, so one press yields at most one thrust.
		PlayerInputManager.AltAttack
			.Skip(1)
			.Where(x => !x)
			.SelectTo(true)
			.Subscribe(x =>
			{
				isAttackFromShieldAvailable = x;
			})
			.AddTo(this);

		// A collider entering the trigger is stunned only while the current state is exactly
		// ParryStatePlayer; the GetType comparison rejects subclasses. Colliders with no
		// StateManager in their parents are ignored.
		this.OnTriggerEnter2DAsObservable()
			.Where(_ => IsCanPerfectBlock())
			.Where(_ => StateMachine?.currentState?.Value?.GetType() == typeof(ParryStatePlayer))
			.Select(x => x.GetComponentInParent<StateManager>())
			.Where(x => x != null)
			.Subscribe(effectManager =>
			{
				effectManager.Stun(transform,
					StatsManagerPlayer.StunForce.Value, 
					StatsManagerPlayer.StunDuration.Value, 
					new[] { new FmodAudioData("SFX/ShieldBlock", transform), new FmodAudioData("SFX/ShieldStun", transform) },
					playerStats.DefenceBreaking);
				// The shake strength comes from cameraShakeParams, unlike the fixed (2, 0.2) shake
				// used for a shield block.
				OnCameraShake.OnNext((cameraShakeParams.Item1,cameraShakeParams.Item2));
			})
			.AddTo(this);
		
		Func<bool> isMoving() => () => PlayerInputManager.Movement.Value != Vector2.zero;
		Func<bool> isNotMoving() => () => PlayerInputManager.Movement.Value == Vector2.zero;
		Func<bool> isDashing() => () => PlayerInputManager.Dash.Value && IsChangingStaminaAllowed(DashState.StaminaCost);
		Func<bool> isNotDashing() => () => !DashState.IsPerforming;
		// Requires the attack button without Attack2, no attack already running, and enough
		// stamina. IsAiming is always false here, so the last check never blocks.
		Func<bool> isPreparing() => () => WeaponView != null && PlayerInputManager.Attack.Value && !PlayerInputManager.Attack2.Value && !AttackState.IsPerforming && IsChangingStaminaAllowed(AttackState.StaminaCost()) && !IsAiming();
		// Evaluating this predicate has a side effect: when it returns true, it consumes
		// isAttackFromShieldAvailable. Holding the alt attack therefore cannot chain thrusts.
		Func<bool> isAttackingFromShield() => () =>
		{
			bool value = WeaponView != null && PlayerInputManager.Shield.Value && PlayerInputManager.AltAttack.Value && !PlayerInputManager.Attack2.Value && isAttackFromShieldAvailable &&
			       !AttackState.IsPerforming && IsChangingStaminaAllowed(AttackStateFromShield.StaminaCost());

			if (value)
			{
				isAttackFromShieldAvailable = false;
			}

			return value;
		};
		// isRestorePreparing and isNotDamaging split on whether the state before the damage was
		// Prepare. Once the damage state ends, the character goes back to preparing in that case,
		// and to Idle otherwise.
		Func<bool> isRestorePreparing() => () => !DamageStateDefault.IsPerforming && StateMachine.previousState.Value is PrepareStatePlayer;
		// The attack fires on release of the attack button, and only after PrepareState reports a
		// charge.
		Func<bool> isAttacking() => () => WeaponView != null && !PlayerInputManager.Attack.Value && WeaponView.isActiveAndEnabled && PrepareState.HasCharged;
		Func<bool> isReturningFromAttack() => () => !AttackState.IsPerforming;
		Func<bool> isReturningFromAttackFromShield() => () => !AttackStateFromShield.IsPerforming;
		Func<bool> isReturned() => () => !ReturnState.IsPerforming;
		Func<bool> isParrying() => () => PlayerInputManager.ParryPerformed.Value;
		Func<bool> isNotParrying() => () => !ParryState.IsPerforming;
		Func<bool> isNotDamaging() => () => !DamageStateDefault.IsPerforming && !(StateMachine.previousState.Value is PrepareStatePlayer);
		Func<bool> isNotShield() => () => !PlayerInputManager.Shield.Value;
		// Holding the shield input is not enough: a shield must be equipped and active in the
		// inventory.
		Func<bool> isShield() => () => PlayerInputManager.Shield.Value && ShieldView != null && Inventory.IsActive(ShieldView.Equipment);
		// Requires the equipped weapon ultimate to be a ShieldUltimate that is available, no
		// artifact action in progress, and enough stamina.
		Func<bool> isShieldUltimate() => () => WeaponView != null && PlayerInputManager.Attack2.Value && UltimateManager.WeaponUltimate != null && UltimateManager.WeaponUltimate is ShieldUltimate && UltimateManager.IsAvailable && !ArtifactManager.ActionableInProgress.Value && IsChangingStaminaAllowed(ShieldUltimateState.StaminaCost);
		Func<bool> isNotShieldUltimate() => () => !ShieldUltimateState.IsPerforming;
			
		AddTransition(IdleState, MovementState, isMoving());
		AddTransition(MovementState, IdleState, isNotMoving());
        
		AddTransition(IdleState, DashState, isDashing());
		AddTransition(MovementState, DashState, isDashing());
		AddTransition(AttackState, DashState, isDashing());
		AddTransition(AttackStateFromShield, DashState, isDashing());
		AddTransition(DashState, IdleState, isNotDashing());
		
		AddTransition(MovementState, ShieldState, isShield());
		AddTransition(IdleState, ShieldState, isShield());
		AddTransition(ReturnState, ShieldState, isShield());
		AddTransition(ShieldState, IdleState, isNotShield());

		// ShieldState is the only source of the thrust, so the thrust always starts from a raised
		// shield.
		AddTransition(ShieldState, AttackStateFromShield, isAttackingFromShield());
		
		AddTransition(IdleState, PrepareState, isPreparing());
		AddTransition(DashState, PrepareState, isPreparing());
		AddTransition(MovementState, PrepareState, isPreparing());
		AddTransition(ParryState, PrepareState, isPreparing());
		AddTransition(ReturnState, PrepareState, isPreparing());

		//when charged and player release attack button - attack start
		AddTransition(PrepareState, AttackState, isAttacking());
		AddTransition(PrepareState, DashState, isDashing());

		AddTransition(ReturnState, DashState, isDashing());
		
		AddTransition(ShieldState, DashState, isDashing());

		AddTransition(ReturnState, IdleState, isReturned());
		AddTransition(AttackStateFromShield, ShieldState, isReturningFromAttackFromShield());
		AddTransition(AttackState, ReturnState, isReturningFromAttack());
		
		AddTransition(IdleState, ParryState, isParrying());
		AddTransition(MovementState, ParryState, isParrying());
		AddTransition(DashState, ParryState, isParrying());
		AddTransition(ParryState, IdleState, isNotParrying());
		
		// After a hit, the character can resume preparing, raise the shield if it is held and
		// available, or fall back to Idle.
		AddTransition(DamageStateDefault, PrepareState, isRestorePreparing());
		AddTransition(DamageStateDefault, ShieldState, isShield());
		AddTransition(DamageStateDefault, IdleState, isNotDamaging());
		

		AddTransition(IdleState, ShieldUltimateState, isShieldUltimate());
		AddTransition(ShieldState, ShieldUltimateState, isShieldUltimate());
		AddTransition(DashState, ShieldUltimateState, isShieldUltimate());
		AddTransition(MovementState, ShieldUltimateState, isShieldUltimate());
		AddTransition(ReturnState, ShieldUltimateState, isShieldUltimate());
		AddTransition(ParryState, ShieldUltimateState, isShieldUltimate());
		AddTransition(ShieldUltimateState, IdleState, isNotShieldUltimate());

		// The machine starts in Idle only after all states and transitions exist.
		StateMachine.SetState(IdleState);
	}

	public override bool IsAiming() => false;
	public override bool IsAimingAxe() => false;
	public override bool IsAimingBowUltimate() => false;

	public override bool IsChangingHealthAllowed(float value)
	{
		// Health changes are refused when the base refuses them. They are also refused whenever a
		// weapon is equipped and the weapon ultimate is a RotateUltimate.
		if (!(base.IsChangingHealthAllowed(value) && !(WeaponView != null && UltimateManager.WeaponUltimate is RotateUltimate)))
		{
			return false;
		}

		return true;
	}

	/// <summary>
	/// The `is ThrowUltimate or ReboundThrowUltimate` pattern is a single test, so either ultimate
	/// type satisfies it before the availability check.
	/// </summary>
	public override bool IsPreparingThrow() =>
		WeaponView != null && PlayerInputManager.Attack2.Value && UltimateManager.WeaponUltimate is ThrowUltimate or ReboundThrowUltimate && UltimateManager.IsAvailable;

	public override bool IsPreparingAutoBow() =>
		BowView != null && PlayerInputManager.Attack2.Value && UltimateManager.WeaponUltimate != null && UltimateManager.WeaponUltimate is AutoBowUltimate && UltimateManager.IsAvailable;

	public override bool IsPreparingHummerUltimate() =>
		WeaponView != null && PlayerInputManager.Attack2.Value && UltimateManager.WeaponUltimate != null && UltimateManager.WeaponUltimate is HummerUltimate && UltimateManager.IsAvailable;

	public override bool IsPreparingPowerShot() =>
		BowView != null && PlayerInputManager.Attack2.Value && UltimateManager.WeaponUltimate != null && UltimateManager.WeaponUltimate is PowerShotUltimate && UltimateManager.IsAvailable;

	public override bool IsPreparingQueueUltimate() =>
		BowView != null && PlayerInputManager.Attack2.Value && UltimateManager.WeaponUltimate != null && UltimateManager.WeaponUltimate is QueueBowUltimate && UltimateManager.IsAvailable;

	public override bool IsPreparingShotgunBow() =>
		BowView != null && PlayerInputManager.Attack2.Value && UltimateManager.WeaponUltimate != null && UltimateManager.WeaponUltimate is ShotgunBowUltimate && UltimateManager.IsAvailable;

	public override DamageResponseData DealDamage(DamageData damageData)
	{
		// Only blockable damage taken while ShieldState is current is intercepted. Any other
		// damage reaches the base implementation unchanged.
		if (CurrentState.Value == ShieldState && damageData.IsBlockable)
		{
			damageData = ShieldState.TryReduceDamage(damageData);

			// A stun needs ShieldState.IsCanStun and a known damage owner. An ownerless hit that
			// is blocked only plays the block sound.
			bool isStunning = IsCanPerfectBlock() && ShieldState.IsCanStun() && damageData.Owner != null;

			if (isStunning)
			{
				damageData.Owner.GetBehaviorManager()?.Stun(
					transform,
					StatsManagerPlayer.StunForce.Value,
					StatsManagerPlayer.StunDuration.Value,
					new[] { new FmodAudioData("SFX/ShieldStun", transform) },
					playerStats.DefenceBreaking);
			}
			else
			{
				AudioManagerFmod.Play(new FmodAudioData("SFX/ShieldBlock", transform));
			}
			
			// Subscribers learn whether the block stunned through the tuple's boolean.
			OnBlocked.OnNext(new Tuple<DamageData, bool>(damageData, isStunning));
			
			OnCameraShake.OnNext((2f,0.2f));
		}
		
		
		// The reduced damage data from the block, not the original, is what the base applies.
		return base.DealDamage(damageData);
	}

}
