/*
 * Sets up a ranged enemy that keeps its distance and fires pooled arrows. ConfigureStates builds
 * the states, sets the defaults, hooks death to health and registers transitions whose conditions
 * come from local functions. A separate subscription on CurrentState spawns an arrow from
 * arrowPool each time the state becomes AttackState. The pool arrives through Zenject injection in
 * Init, which must run before any attack can spawn an arrow. The cycle is Idle, Follow, Prepare,
 * Attack, Retreat and back to Follow, with Damage leading to Retreat.
 */
using System;
using DG.Tweening;
using FMODUnity;
using UniRx;
using Models;
using Sirenix.OdinInspector;
using UnityEngine;
using Zenject;

public sealed class PechenegArcher : EnemyStateBehaviour
{
	#region Inspector Variables

	[SerializeField] float audioStepFollowState = 0.5f;
	[SerializeField] float accelerationFollowState = 8;

	[SerializeField] float stopDistancePrepareState = 3.5f;
	[SerializeField] float durationPrepareState = 1;

	[SerializeField] int forceAttackState;
	[SerializeField] float durationAttackState = 0.8f;

	[SerializeField] float audioStepRetreatState = 0.5f;
	[SerializeField] float speedOffsetRetreatState = 1.3f;

	#endregion

	#region Privete variables

	/// <summary>
	/// Set by Init and read only by the attack subscription in ConfigureStates.
	/// </summary>
	PechenegArrow.Pool arrowPool;

	#endregion

	#region Properties

	public IdleStateAI IdleState { get; private set; }
	public FollowStateAI FollowState { get; private set; }
	public PrepareStateAI PrepareState { get; private set; }
	public AttackStateAI AttackState { get; private set; }
	public RetreatStateAI RetreatState { get; private set; }
	public DamageState DamageState { get; private set; }
	public DeathStateAI DeathState { get; private set; }

	#endregion

	#region Zenject methods

	/// <summary>
	/// Called by Zenject, which passes the arrow pool from the container.
	/// </summary>
	[Inject]
	void Init(PechenegArrow.Pool arrowPool)
	{
		this.arrowPool = arrowPool;
	}

	#endregion

	#region Unity methods

	public override string GetVoiceSoundPath()
	{
		return "Actors/Enemies/PechenegArcher/Damage";
	}

	public override void ConfigureStates()
	{
		// Idle gets no audio data and an audio step of zero.
		IdleState = new IdleStateAI(this, null, () => 0);
		FollowState = new FollowStateAI(this, new FmodAudioData("Actors/Enemies/Walking", transform), () => audioStepFollowState,
										() => accelerationFollowState);
		PrepareState = new PrepareStateAI(this, new FmodAudioData("Actors/Enemies/PechenegArcher/Prepare", transform),
										  () => stopDistancePrepareState, durationPrepareState, "Prepare", null, true);
		// The attack direction is the normalized vector from the archer to the current target, or
		// zero when there is no target.
		AttackState = new AttackStateAI(this, null,
										new FmodAudioData($"Actors/Enemies/PechenegArcher/Attack", transform),
										() => Target.Value == null ? Vector2.zero :
																(Vector2)(Target.Value.transform.position -
																		  transform.position)
																.normalized,
										forceAttackState, durationAttackState, "Attack", null, 11, ForceMode2D.Impulse, 0, true, false);
		// Retreat speed is the speed stat divided by 1.3 by default, e.g. 6.5 / 1.3 = 5. Each call
		// of the duration lambda draws a random time between 0.5 and 1.5 seconds.
		RetreatState = new RetreatStateAI(this, new FmodAudioData("Actors/Enemies/Walking", transform), () => audioStepRetreatState,
										  () => StatsManager.Speed.Value / speedOffsetRetreatState,
										  () => UnityEngine.Random.Range(0.5f, 1.5f), "Retreat");

		// Each local function returns a new lambda that captures this, so the transitions read
		// target, agent and state values at evaluation time.
		Func<bool> isNotIdlingStay()
		{
			return () => Target.Value != null;
		}

		// True only while the remaining path distance lies in a two-unit band at or below the stop
		// distance. With the default 3.5, the archer prepares only between 1.5 and 3.5 units.
		Func<bool> IsPreparing()
		{
			return () => Agent.isOnNavMesh
						   ? FollowState.HasPath &&
							 Agent.remainingDistance <= PrepareState.CurrentStopDistance &&
							 Agent.remainingDistance >= PrepareState.CurrentStopDistance - 2
						   : false;
		}

		Func<bool> IsAttacking()
		{
			return () => !PrepareState.IsPerforming;
		}

		Func<bool> IsNotAttacking()
		{
			return () => !AttackState.IsPerforming;
		}

		// Retreat ends when three things hold: the target exists, it is at least the stop distance
		// away, and two seconds have passed since the attack started. With StartTime 10 the archer
		// keeps retreating at time 11 even when far off; at 12 it follows again if 3.5 or more
		// units away.
		Func<bool> IsNotRetreating()
		{
			return () => Target.Value != null &&
						 Vector2.Distance(Target.Value.position, transform.position) >= PrepareState.CurrentStopDistance &&
						 Time.time >= AttackState.StartTime + 2;
		}

		Func<bool> IsNotDamaging()
		{
			return () => !DamageState.IsPerforming;
		}

		// The damage duration is a fixed 0.3 seconds here rather than a serialized field.
		DamageState = new DamageState(this, new FmodAudioData("Actors/Enemies/Hitting", transform),
									  new FmodAudioData("Actors/Enemies/PechenegArcher/Damage", transform),
									  0.3f,
									  "Damage");
		DeathState = new DeathStateAI(this, new FmodAudioData("Actors/Enemies/PechenegArcher/Death", transform),
									  "Death");

		// Unlike Bird and Boar, no coming state is built, so ComingStateDefault is not assigned.
		StateDefault = FollowState;
		DamageStateDefault = DamageState;
		RetreatStateDefault = RetreatState;
		IdleStateDefault = IdleState;

		StatsManager
				.Health
				.ObservableValue
				.Skip(1)
				.Where(health => health <= 0)
				.Delay(TimeSpan.FromMilliseconds(100))
				.Subscribe(_ => StateMachine.SetState(DeathState))
				.AddTo(disposable);

		// Whenever CurrentState emits AttackState, an arrow spawns at AttackPoint. It is aimed
		// along the normalized difference of both positions after MyVector.ResetZAxis, or gets a
		// zero direction without a target. The archer's gameObject is also passed to Spawn.
		CurrentState
				.Where(x => x == AttackState)
				.Subscribe(_ =>
						   {
							   var direction = (Vector3)(Target.Value != null
															 ? (
																	 MyVector.ResetZAxis(Target.Value.position) -
																	 MyVector.ResetZAxis(transform.position)
																 ).normalized
															 : Vector3.zero);
							   arrowPool.Spawn(AttackPoint.position, direction,
											   gameObject);
						   })
				.AddTo(disposable);

		AddTransition(IdleState, FollowState,
					  isNotIdlingStay());
		AddTransition(FollowState, PrepareState,
					  IsPreparing());
		AddTransition(PrepareState, AttackState, IsAttacking());
		AddTransition(AttackState, RetreatState, IsNotAttacking());
		AddTransition(RetreatState, FollowState, IsNotRetreating());
		// After damage the archer goes straight to Retreat. It must then meet the same distance
		// and two-second rule before returning to Follow.
		AddTransition(DamageState, RetreatState, IsNotDamaging());
	}

	#endregion
}
