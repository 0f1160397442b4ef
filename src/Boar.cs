/*
 * Sets up a ground enemy as a state machine in ConfigureStates: it builds the states, sets the
 * defaults, links death to health and registers the transitions. After an attack, a retreat or
 * damage, the boar does not follow one fixed next state. Instead it has a list of two candidates,
 * one of them EscapeState. EscapeState is a second FollowStateAI that heads for a random spawn
 * point and then leads back to Follow or Idle. Tuning values reach the states through lambdas over
 * the serialized fields, so they are read when the lambdas are called.
 */
using System;
using DG.Tweening;
using FMODUnity;
using Models;
using Sirenix.OdinInspector;
using UniRx;
using UnityEngine;

public sealed class Boar : EnemyStateBehaviour
{
	#region Inspector Variables

	[SerializeField] int stopDistanceComingState;
	[SerializeField] float durationComingState = 0.54f;

	[SerializeField] float audioStepIdleState;

	[SerializeField] float audioStepFollowState = 0.3f;
	[SerializeField] int accelerationFollowState = 3;

	[SerializeField] float audioStepEscapeState = 0.3f;
	[SerializeField] int accelerationEscapeState = 3;

	[SerializeField] float durationPrepareState = 0.2f;
	[SerializeField] float stopDistancePrepareState = 1f;

	[SerializeField] int forceAttackState = 12;
	[SerializeField] float durationAttackState = 0.35f;

	[SerializeField] float audioStepRetreatState = 0.2f;
	[SerializeField] int speedOffsetRetreatState = 4;

	[SerializeField] float durationDamageState = 0.3f;

	[SerializeField] float audioStepAfterDamageState = 0.3f;
	[SerializeField] float durationAfterDamageState = 0.3f;

	#endregion

	#region Properties

	public ComingStateAI ComingState { get; private set; }
	public IdleStateAI IdleState { get; private set; }
	public FollowStateAI FollowState { get; private set; }
	public FollowStateAI EscapeState { get; private set; }
	public PrepareStateAI PrepareState { get; private set; }
	public AttackStateAI AttackState { get; private set; }
	public RetreatStateAI RetreatState { get; private set; }
	public DamageState DamageState { get; private set; }
	public RetreatStateAI AfterDamageState { get; private set; }
	public DeathStateAI DeathState { get; private set; }

	#endregion

	#region Unity methods

	public override string GetVoiceSoundPath()
	{
		return "Actors/Enemies/Boar/Damage";
	}

	public override void ConfigureStates()
	{
		ComingState = new ComingStateAI(this, new FmodAudioData("Actors/Enemies/Boar/Coming", transform), () => stopDistanceComingState,
										durationComingState, "Coming");
		// Idle gets no audio data, unlike the other states, though it still receives an audio
		// step.
		IdleState = new IdleStateAI(this, null,
									() => audioStepIdleState);
		FollowState = new FollowStateAI(this, new FmodAudioData("Actors/Enemies/Walking", transform), () => audioStepFollowState,
										() => accelerationFollowState);
		// Escape reuses FollowStateAI with id "Walking2" but the "Walking" animator. Its target
		// lambda picks a random entry of spawnPoints; Random.Range with int arguments excludes the
		// upper bound, so indices run from 0 to Length - 1.
		EscapeState = new FollowStateAI(this, new FmodAudioData("Actors/Enemies/Walking", transform), () => audioStepEscapeState,
										() => accelerationEscapeState, "Walking2", () => spawnPoints[UnityEngine.Random.Range(0, spawnPoints.Length)],
										animatorId: "Walking");
		PrepareState = new PrepareStateAI(this, new FmodAudioData("Actors/Enemies/Boar/Prepare", transform),
										  () => stopDistancePrepareState, durationPrepareState, "Prepare");
		// The attack direction is PrepareState.LastDirection. ForceMode2D.Impulse applies
		// forceAttackState, 12 by default, as an instant change of momentum.
		AttackState = new AttackStateAI(this, null, new FmodAudioData("Actors/Enemies/Boar/Attack", transform),
										() => PrepareState.LastDirection,
										forceAttackState, durationAttackState, "Attack", null, 11, ForceMode2D.Impulse);
		// Retreat speed is the speed stat divided by speedOffsetRetreatState, e.g. 8 / 4 = 2. Each
		// call of the duration lambda draws a new time between 0.5 and 1.5 seconds.
		RetreatState = new RetreatStateAI(this, new FmodAudioData("Actors/Enemies/Walking", transform), () => audioStepRetreatState,
										  () => StatsManager.Speed.Value / speedOffsetRetreatState,
										  () => UnityEngine.Random.Range(0.5f, 1.5f), "Retreat");
		DamageState = new DamageState(this, new FmodAudioData("Actors/Enemies/Hitting", transform),
									  new FmodAudioData("Actors/Enemies/Boar/Damage", transform),
									  durationDamageState,
									  "Damage");
		// After damage the boar retreats at a quarter of the speed stat under id "Retreat2" while
		// playing the "Retreat" animation.
		AfterDamageState = new RetreatStateAI(this, new FmodAudioData("Actors/Enemies/Walking", transform),
											  () => audioStepAfterDamageState, () => StatsManager.Speed.Value / 4,
											  () => durationAfterDamageState, "Retreat2",
											  animatorId: "Retreat");
		DeathState = new DeathStateAI(this, new FmodAudioData("Actors/Enemies/Boar/Death", transform),
									  "Death");

		StateDefault = FollowState;
		DamageStateDefault = DamageState;
		RetreatStateDefault = RetreatState;
		IdleStateDefault = IdleState;
		ComingStateDefault = ComingState;

		// Same death hook as the other enemies: the first emitted value is skipped, and any later
		// value at or below zero sets DeathState after 100 ms.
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
		// Besides being on the NavMesh with a path and within the prepare stop distance, the
		// current state's Id must be exactly "Walking". The condition is therefore false while
		// EscapeState, with id "Walking2", is current.
		AddTransition(FollowState, PrepareState,
					  () => Agent.isOnNavMesh
								? FollowState.HasPath &&
								  Agent.remainingDistance <= PrepareState.CurrentStopDistance && StateMachine.currentState.Value.Id == "Walking"
								: false);
		AddTransition(PrepareState, AttackState, () => !PrepareState.IsPerforming);
		AddTransition(AttackState, RetreatState, () => !AttackState.IsPerforming);
		AddTransition(AfterDamageState, FollowState, () => !AfterDamageState.IsPerforming);
		// Each random transition is guarded by the source state finishing and lists the candidate
		// next states. After damage the boar either backs off slowly or flees toward a spawn
		// point.
		AddRandomTransition(DamageState, new State[] { AfterDamageState, EscapeState }, () => !DamageState.IsPerforming);
		AddRandomTransition(AttackState, new State[] { RetreatState, EscapeState }, () => !AttackState.IsPerforming);
		AddRandomTransition(RetreatState, new State[] { FollowState, EscapeState }, () => !RetreatState.IsPerforming);
		// Escape is left once EscapeState reports its spawn-point target reached, and then leads
		// to Follow or Idle.
		AddRandomTransition(EscapeState, new State[] { FollowState, IdleState }, () => EscapeState.IsTargetReached);
	}

	#endregion
}
