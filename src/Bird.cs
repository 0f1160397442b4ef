/*
 * Sets up a flying enemy as a state machine: ConfigureStates builds every state object, assigns
 * the default states, ties death to the health stream and registers the condition-guarded
 * transitions. The normal loop runs Coming, Idle, Follow, Prepare, Attack, Retreat and back to
 * Follow. Damage leads through a slower retreat into Idle. Most tuning values are passed as
 * lambdas over the serialized fields, so each value is read when the lambda runs, not when the
 * state is built.
 */
using System;
using DG.Tweening;
using Models;
using Sirenix.OdinInspector;
using UniRx;
using UnityEngine;

public sealed class Bird : EnemyStateBehaviour
{
	#region Inspector Variables

	/// <summary>
	/// Returned through a lambda as the coming state's stop distance; as an int it only holds whole
	/// units.
	/// </summary>
	[SerializeField] int stopDistanceComingState;
	[SerializeField] float durationComingState = 0.54f;

	[SerializeField] float audioStepIdleState = 0.4f;

	[SerializeField] float audioStepFollowState = 0.4f;
	[SerializeField] int accelerationFollowState = 2;

	[SerializeField] float durationPrepareState = 0.4f;

	[SerializeField] float forceAttackState = 50;
	[SerializeField] float durationAttackState = 0.7f;

	[SerializeField] float audioStepRetreatState = 0.5f;
	[SerializeField] int durationRetreatState;

	[SerializeField] float durationDamageState = 0.3f;

	[SerializeField] float audioStepAfterDamageState = 0.5f;
	[SerializeField] float durationAfterDamageState = 0.3f;

	#endregion

	#region Properties

	public DeathStateAI DeathState { get; private set; }
	public RetreatStateAI AfterDamageState { get; private set; }
	public DamageState DamageState { get; private set; }
	public RetreatStateAI RetreatState { get; private set; }
	public AttackStateAI AttackState { get; private set; }
	public PrepareStateAI PrepareState { get; private set; }
	public FollowStateAI FollowState { get; private set; }
	public IdleStateAI IdleState { get; private set; }
	public ComingStateAI ComingState { get; private set; }

	#endregion

	#region Unity methods

	/// <summary>
	/// Returns the FMOD event path for this enemy's voice, the same path given to DamageState as
	/// its damage sound below.
	/// </summary>
	public override string GetVoiceSoundPath()
	{
		return "Actors/Enemies/Bird/Damage";
	}

	public override void ConfigureStates()
	{
		ComingState = new ComingStateAI(this, new FmodAudioData("Actors/Enemies/Bird/Coming", transform), () => stopDistanceComingState,
										durationComingState, "Coming");
		IdleState = new IdleStateAI(this, new FmodAudioData("Actors/Enemies/Bird/Flapping", transform),
									() => audioStepIdleState);
		FollowState = new FollowStateAI(this, new FmodAudioData("Actors/Enemies/Bird/Flapping", transform), () => audioStepFollowState,
										() => accelerationFollowState);
		// Each call of the stop-distance lambda draws a new value between 2 and 2.3 rather than
		// using one fixed distance.
		PrepareState = new PrepareStateAI(this, new FmodAudioData("Actors/Enemies/Bird/Prepare", transform),
										  () => UnityEngine.Random.Range(2f, 2.3f), durationPrepareState, "Prepare");
		// The attack direction comes from PrepareState.LastDirection, so the lunge uses the
		// direction stored during preparation rather than reading the target again.
		// ForceMode2D.Force treats forceAttackState as a continuous force, unlike Boar's Impulse.
		AttackState = new AttackStateAI(this, null,
										new FmodAudioData("Actors/Enemies/Bird/Attack", transform),
										() => PrepareState.LastDirection,
										forceAttackState, durationAttackState, "Attack", null, 11,
										ForceMode2D.Force);
		RetreatState = new RetreatStateAI(this, new FmodAudioData("Actors/Enemies/Bird/Flapping", transform), () => audioStepRetreatState,
										  () => StatsManager.Speed.Value, () => durationRetreatState, "Retreat");
		DamageState = new DamageState(this, new FmodAudioData("Actors/Enemies/Hitting", transform),
									  new FmodAudioData("Actors/Enemies/Bird/Damage", transform),
									  durationDamageState,
									  "Damage");
		// A second RetreatStateAI with its own id "Retreat2" but the "Retreat" animator id, so it
		// plays the retreat animation while staying distinct from RetreatState. Its speed is half
		// the stat, e.g. 6 becomes 3.
		AfterDamageState = new RetreatStateAI(this, new FmodAudioData("Actors/Enemies/Bird/Flapping", transform),
											  () => audioStepAfterDamageState, () => StatsManager.Speed.Value / 2,
											  () => durationAfterDamageState, "Retreat2",
											  animatorId: "Retreat");
		DeathState = new DeathStateAI(this, new FmodAudioData("Actors/Enemies/Bird/Death", transform), "Death");

		StateDefault = FollowState;
		DamageStateDefault = DamageState;
		RetreatStateDefault = RetreatState;
		IdleStateDefault = IdleState;
		ComingStateDefault = ComingState;

		// Skip(1) drops the first health value the stream emits. After that, every value at or
		// below zero schedules DeathState 100 ms later. AddTo ties the subscription to disposable,
		// so it ends when that is disposed.
		StatsManager
				.Health
				.ObservableValue
				.Skip(1)
				.Where(health => health <= 0)
				.Delay(TimeSpan.FromMilliseconds(100))
				.Subscribe(_ => StateMachine.SetState(DeathState))
				.AddTo(disposable);

		AddTransition(ComingState, IdleState, () => !ComingState.IsPerforming);
		AddTransition(IdleState, FollowState,
					  () => Target.Value != null);
		// The agent must be on the NavMesh before HasPath or remainingDistance are read; off the
		// mesh the condition is simply false.
		AddTransition(FollowState, PrepareState,
					  () => Agent.isOnNavMesh
								? FollowState.HasPath &&
								  Agent.remainingDistance <= PrepareState.CurrentStopDistance
								: false);
		AddTransition(PrepareState, AttackState, () => !PrepareState.IsPerforming);
		AddTransition(AttackState, RetreatState, () => !AttackState.IsPerforming);
		// Returns to following once the bird is more than 2.5 units from the target: at 3 units it
		// resumes pursuit, at 2 it keeps retreating.
		AddTransition(RetreatState, FollowState,
					  () => Vector2.Distance(
												 transform.position,
												 Target.Value.position) > 2.5f);
		AddTransition(DamageState, AfterDamageState, () => !DamageState.IsPerforming);
		AddTransition(AfterDamageState, IdleState, () => !AfterDamageState.IsPerforming);
	}

	/// <summary>
	/// Refuses every speed change from modifiers, whatever data is passed.
	/// </summary>
	public override bool IsChangingSpeedAllowed(ModifiableValueData data)
	{
		return false;
	}

	#endregion
}
